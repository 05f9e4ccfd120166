/*
 * Exercises the shop and tools screens, their saved item data and the day settings against scenes
 * built in code. Services puts the data, level, UI, audio, dashboard and offer managers on one
 * inactive object and wires them before waking it. Shop with Page, or Tools with HandlerPrefab and
 * Tool, then builds the screen the test drives through its public methods and timed runs of the
 * engine loop. The constructor clears the static shop and skin records, and every popup shown or
 * hidden is logged in order. Dispose unhooks that logger and fails the test if the engine loop
 * recorded any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using DaySettings = HyperCasual.Core.Settings;

/// <summary>
/// xUnit makes a new instance for every test and calls Dispose after it, so each test gets its own
/// popup log and handler.
/// </summary>
public class ShopTests : IDisposable
{
    /// <summary>
    /// Each entry is the popup's text plus + when shown or - when hidden, so a load shows up as
    /// LOADINGSCREEN+ then later LOADINGSCREEN-.
    /// </summary>
    readonly List<string> popups = new List<string>();
    /// <summary>
    /// Filled by Services and Tools; tests later read the game module, the played one-shots and the
    /// tools screen through these.
    /// </summary>
    UIManager ui;
    AudioHandler sounds;
    UITools tools;

    public ShopTests()
    {
        // Reset comes first, then the static shop records are cleared, so unlocks and new-skin
        // marks made by one test never reach the next.
        EngineLoop.Reset();
        // Left null here; LoadCategoryLocksOnceThenAddsUnlocks writes into it right after Shop, so
        // opening the shop is expected to create it again.
        PlayerRecord.shopLoaded = null;
        PlayerRecord.unlockedItems.Clear();
        SkinSelection.newSkins.Clear();
        // Hooked before any screen opens, so the loading screen popup raised while the shop
        // enables is already caught.
        UIEvents.onPopup += OnPopup;
    }

    public void Dispose()
    {
        // The event is static; without unhooking, later tests would keep appending to this
        // finished instance's list.
        UIEvents.onPopup -= OnPopup;
        // Errors thrown inside update loops or coroutines do not fail a test on their own, so they
        // are checked here after every test.
        Assert.Empty(EngineLoop.Exceptions);
    }

    void OnPopup(GEM popup, bool show) => popups.Add(popup + (show ? "+" : "-"));

    /// <summary>
    /// Makes a child holding a RectTransform under parent and returns its T. Asking for
    /// RectTransform returns the one just added instead of adding a second. Passing false to
    /// SetParent keeps the child's local layout rather than its world position.
    /// </summary>
    static T UI<T>(Transform parent) where T : Component
    {
        var go = new GameObject("ui");
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// A one-pixel sprite; the tests only compare sprite references, never their pixels.
    /// </summary>
    static Sprite NewSprite() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
    /// <summary>
    /// Pages move by shifting this rect's anchored x, one page every -1150: page 3 sits at -3450
    /// and page 4 at -4600 in the tests below.
    /// </summary>
    static float PageX(UIShop shop) => shop.pagesRect.anchoredPosition.x;

    // Gems and their label, audio, the dashboard and the offers the shop reaches.
    void Services(int rubies = 0)
    {
        // Written before DataManager wakes so it starts with this balance, e.g. 500 for the ad
        // test that later expects 400.
        PlayerPrefs.SetInt("ruby", rubies);
        // Built inactive so no Awake or OnEnable runs until every field below is set.
        var go = Scene.Inactive("services");
        go.AddComponent<DataManager>();
        go.AddComponent<LevelManager>();
        ui = go.AddComponent<UIManager>();
        (ui.moneyText, ui.rubiesText, ui.gameModule) = (go.AddComponent<CanvasGroup>(), UI<TextMeshProUGUI>(go.transform), UI<UIGame>(go.transform));
        // Hidden at start; the tools Hide test expects it shown again afterwards.
        ui.gameModule.gameObject.SetActive(false);
        sounds = go.AddComponent<AudioHandler>();
        sounds.soundSource = go.AddComponent<AudioSource>();
        // Only the exit click clip is given, and the exit test checks it is the single one-shot
        // played.
        sounds.clips = new Dictionary<string, AudioClip> { ["EXIT_BUTTON_CLICK"] = AudioClip.Create("EXIT_BUTTON_CLICK", 1, 1, 1, false) };
        go.AddComponent<AudioManager>();
        UI<Dashboard>(go.transform);
        // Five offers, offer0 to offer4; the first test expects offer3 to end up on the buy
        // button.
        go.AddComponent<TimeLimitedOfferManager>().offers = Enumerable.Range(0, 5).Select(i => new TimeLimitedOfferManager.Offer { itemId = "offer" + i }).ToList();
        // Waking the object last lets each manager find the others already wired.
        go.SetActive(true);
    }

    // Six pages a category; opened as a scene load does.
    UIShop Shop(int categories = 1, int rubies = 0, Action setup = null)
    {
        // Managers come first so setup can reach their instances, e.g. turning on the offer's real
        // buy button before the shop enables.
        Services(rubies);
        setup?.Invoke();
        // Fields are filled while the shop is inactive and it is woken only at the end, so
        // OnEnable sees a complete screen.
        var shop = Scene.Add<UIShop>("shop");
        var t = shop.transform;
        (shop.currentCategory, shop.pagesRect, shop.previewHolder) = (0, UI<RectTransform>(t), UI<RectTransform>(t));
        (shop.previews, shop.selectEffect) = (new[] { shop.pagesRect.gameObject }, UI<ParticleSystem>(t));
        (shop.buttonGroup, shop.priceBox) = (UI<CanvasGroup>(t), UI<UIPriceBox>(t));
        // The price box needs a link back to the shop it serves.
        shop.priceBox.shop = shop;
        (shop.buyButton, shop.watchADButton) = (UI<UIPerfectButton>(t), UI<UIPerfectButton>(t));
        (shop.buyButton.button, shop.watchADButton.button, shop.exitButton) = (UI<Button>(t), UI<Button>(t), UI<Button>(t));
        (shop.priceText, shop.lockedText, shop.scroll) = (UI<TextMeshProUGUI>(t), UI<TextMeshProUGUI>(t), UI<ScrollRect>(t));
        (shop.lockedSlot, shop.lockedSlotHighlight, shop.lockedCrossSprite, shop.normalSlot, shop.normalSlotHighlight) = (NewSprite(), NewSprite(), NewSprite(), NewSprite(), NewSprite());
        // Each category gets a toggle, an enabled and a disabled tab, and six pages of four items
        // named skin{category}{page}{item}, e.g. skin013 is category 0, page 1, item 3.
        for (int c = 0; c < categories; c++)
        {
            shop.toggles.Add(UI<Toggle>(t));
            shop.enabledTabs.Add(UI<CanvasGroup>(t).gameObject);
            shop.disabledTabs.Add(UI<CanvasGroup>(t).gameObject);
            // ToArray runs Select straight away, so the loop variable c is read while it still
            // holds this category.
            shop.categories.Add(new UIShop.ShopCategory { pages = Enumerable.Range(0, 6).Select(p => Page(shop, $"skin{c}{p}")).ToArray() });
        }
        shop.gameObject.SetActive(true);
        // Running 0.1 s lets the enabling work finish, so tests start after the loading screen has
        // already been shown and hidden.
        EngineLoop.Run(0.1f);
        return shop;
    }

    // A locked page at 100 gems with four items, each in its slot.
    static UIShop.ShopPage Page(UIShop shop, string prefix)
    {
        // Pages are children of pagesRect, so shifting that one rect scrolls every page at once.
        var pageUI = UI<UIShopPage>(shop.pagesRect);
        (pageUI.pageImage, pageUI.pageColor) = (UI<Image>(pageUI.transform), Color.red);
        // Every page starts locked at a single price of 100 gems, the amount the ad test expects
        // to be charged.
        var page = new UIShop.ShopPage { items = new List<UIShopItem>(), price = new[] { 100 }, pageUI = pageUI, locked = true };
        for (int i = 0; i < 4; i++)
        {
            // Items are in-memory ScriptableObjects; their names are what selection and saved data
            // refer to, e.g. skin021.
            var item = ScriptableObject.CreateInstance<UIShopItem>();
            (item.name, item.lockedIcon, item.unlockedIcon) = (prefix + i, NewSprite(), NewSprite());
            page.items.Add(item);
            var slot = UI<UIShopSlot>(pageUI.transform);
            var t = slot.transform;
            // Each slot also gets its own Image, whose raycast flag the page test checks after
            // ExitShop.
            slot.gameObject.AddComponent<Image>();
            (slot.icon, slot.background, slot.highlight, slot.lockedImage, slot.curtain) = (UI<Image>(t), UI<Image>(t), UI<Image>(t), UI<Image>(t), UI<Image>(t));
            (slot.preview, slot.item, slot.page, slot.shop) = (UI<RectTransform>(t).gameObject, item, pageUI, shop);
            // Previews start hidden so ChangeSkin's switch between them can be seen.
            slot.preview.SetActive(false);
            pageUI.slots.Add(slot);
        }
        return page;
    }

    /// <summary>
    /// Only category 0 is reached; tests on other categories go through Unlocked with its category
    /// argument.
    /// </summary>
    static UIShopItem Item(UIShop shop, int page, int item) => shop.categories[0].pages[page].items[item];
    /// <summary>
    /// Reads the slot the shop bound to the item while building, not the slot list of the page.
    /// </summary>
    static UIShopSlot Slot(UIShop shop, int page, int item) => Item(shop, page, item).usedSlot;
    static void UnlockEvery(UIShop shop) => shop.categories[0].pages.SelectMany(p => p.items).ToList().ForEach(i => i.UnlockSkin(true));

    // Indexes of the unlocked items across the category's pages.
    static int[] Unlocked(UIShop shop, int category = 0) => shop.categories[category].pages.SelectMany(p => p.items).Select((item, i) => item.unlocked ? i : -1).Where(i => i >= 0).ToArray();

    /// <summary>
    /// Sets the three fields the buy and preview methods read, as a slot tap would, without the
    /// tap's scrolling.
    /// </summary>
    static void Choose(UIShop shop, int page, int item)
    {
        shop.selectedItemObject = Item(shop, page, item);
        shop.categories[0].selectedItem = shop.selectedItemObject.name;
        shop.currentPage = page;
    }

    [Fact]
    public void OnEnableLoadsOwnedSkinsAndStampsTheOfferOnceAndSavedDataLoadsBack()
    {
        // Saved text for both categories is in place before the shop opens, so OnEnable loads it;
        // category 0 must come back with only index 7 owned.
        PlayerPrefs.SetString("SHOP_CATEGORY_0", "LOCK!0!1!1.UNLOCK!0!2!4.");
        PlayerPrefs.SetString("SHOP_CATEGORY_1", "UNLOCK!1!3!1.");
        // Two categories, with the real buy button enabled on the offer manager before the shop
        // wakes.
        var shop = Shop(2, setup: () => TimeLimitedOfferManager.Instance.realBuyButtonEnabled = true);
        Assert.Equal(new[] { 7 }, Unlocked(shop));
        var owned = Slot(shop, 1, 3);
        // An owned slot swaps to the normal background and hides its lock image.
        Assert.True(owned.background.sprite == shop.normalSlot && !owned.lockedImage.gameObject.activeSelf);
        // Opening shows the loading screen first and hides it last, puts offer3 on the buy button
        // and stamps the offer's counter as the buy-button time.
        Assert.Equal(("LOADINGSCREEN+", "LOADINGSCREEN-", "offer3", TimeLimitedOfferManager.Instance.counter), (popups[0], popups.Last(), shop.buyButton.itemId, AccountManager.BoughtBuyButtonTime));

        Item(shop, 5, 3).UnlockSkin(true);
        // Saves with index 23 newly owned; the saved text is checked only by its opening entries.
        shop.SaveData();
        string data = PlayerPrefs.GetString("SHOP_CATEGORY_0");
        Assert.StartsWith("LOCK!0!1!1.LOCK!0!1!2.", data);
        // Owning everything first shows that loading the saved text replaces the unlock state
        // rather than adding to it: only 7 and 23 remain.
        UnlockEvery(shop);
        shop.enabledTabs[0].SetActive(true);
        shop.LoadShopData(data);
        Assert.Equal(new[] { 7, 23 }, Unlocked(shop));
        // Loading also hides the first enabled tab and turns horizontal scrolling off.
        Assert.False(shop.enabledTabs[0].activeSelf || shop.scroll.horizontal);

        // A second enable must not stamp again, so the value set here survives the reopen.
        AccountManager.BoughtBuyButtonTime = 5;
        shop.gameObject.SetActive(false);
        shop.gameObject.SetActive(true);
        EngineLoop.Run(0.1f);
        Assert.Equal(5, AccountManager.BoughtBuyButtonTime);
    }

    [Fact]
    public void LoadCategoryLocksOnceThenAddsUnlocks()
    {
        var shop = Shop();
        // Marks category 0 as not yet loaded, so the next LoadCategory first locks everything.
        PlayerRecord.shopLoaded[0] = false;
        Item(shop, 0, 0).UnlockSkin(true);
        // Index 0, unlocked just before, is locked again by that first pass, leaving only 7.
        shop.LoadCategory("skin013", ",0.2.3", 0);
        Assert.Equal(new[] { 7 }, Unlocked(shop));

        Item(shop, 5, 0).UnlockSkin(true);
        // With the category now marked loaded, nothing is locked: 7 and the manual 20 stay and 2
        // is added.
        shop.LoadCategory("skin013", ",0.1.2", 0);
        Assert.Equal(new[] { 2, 7, 20 }, Unlocked(shop));
    }

    [Fact]
    public void FingerDragMovesPagesAndReleaseSwipes()
    {
        var shop = Shop();
        // Pointer positions are set directly on Input before each drag call.
        Input.mousePosition = new Vector3(600, 0);
        shop.OnFingerStartDrag();
        Input.mousePosition = new Vector3(550, 0);
        shop.OnFingerDrag();
        // A 50 px drag to the left moves the pages 100 units, twice the finger's travel.
        Assert.Equal(-100f, PageX(shop), 3);
        shop.OnFingerRelease();
        EngineLoop.Run(0.6f);
        // Release finishes the swipe to page 1 at -1150 within 0.6 s.
        Assert.Equal(-1150f, PageX(shop), 3);
        shop.OnFingerStartDrag();
        // A press and release with no movement leaves the page where it is.
        shop.OnFingerRelease();
        Assert.Equal(1, shop.currentPage);

        shop.OnFingerStartDrag();
        // The drag starts at 550 and releases at 700, 150 px to the right, which swipes back to
        // page 0.
        Input.mousePosition = new Vector3(700, 0);
        shop.OnFingerRelease();
        EngineLoop.Run(0.6f);
        Assert.Equal(0f, PageX(shop), 3);
    }

    [Fact]
    public void BuyUnlocksThePageAndBlocksButtonsFor4_5sAndBuyInstantBuysOrSelects()
    {
        var shop = Shop();
        Choose(shop, 1, 3);
        // Buying the chosen item on page 1 unlocks the whole page.
        shop.Buy();
        Assert.False(shop.categories[0].pages[1].locked);
        // Buttons stay blocked for 4.5 s after a buy: still off at 4.4 s, back on by 4.6 s.
        EngineLoop.Run(4.4f);
        Assert.False(shop.buttonGroup.interactable);
        EngineLoop.Run(0.2f);
        Assert.True(shop.buttonGroup.interactable && shop.buttonGroup.blocksRaycasts);

        Choose(shop, 0, 1);
        shop.BuyInstant(false);
        EngineLoop.Run(2.5f);
        // Index 1 is the instant buy; index 7 is still owned from the Buy above.
        Assert.Equal(new[] { 1, 7 }, Unlocked(shop));
        Assert.Equal("LOADINGSCREEN-", popups.Last());
        Item(shop, 2, 1).UnlockSkin(true);
        // The target item is already owned here, so the call ends with it selected instead of
        // bought.
        shop.BuyInstant(true, 0, "0.3.2");
        EngineLoop.Run(0.5f);
        Assert.Equal("skin021", shop.categories[0].selectedItem);
    }

    [Fact]
    public void RandomSlotSkipsUnlockedAndBanned()
    {
        var shop = Shop();
        // Everything is owned, then two items are locked again, so only those two can be drawn.
        UnlockEvery(shop);
        Item(shop, 0, 0).UnlockSkin(false);
        Item(shop, 2, 1).UnlockSkin(false);
        // The ban list removes the first relocked item, leaving the slot at page 2, item 1 as the
        // only choice.
        Assert.Same(Slot(shop, 2, 1), shop.RandomSlot(0, new[] { "1.1" }));
        // With both removed there is nothing left and null comes back.
        Assert.Null(shop.RandomSlot(0, new[] { "1.1", "3.2" }));
    }

    [Fact]
    public void ChangeSkinShowsPreviewAtGlobalIndex()
    {
        var shop = Shop();
        Choose(shop, 1, 1);
        shop.SwipePage(0);
        // Shows the chosen item's preview on page 1; the next call swaps it for another after a
        // delay.
        shop.ChangeSkin(true);
        var first = Slot(shop, 1, 1).preview;

        Choose(shop, 2, 0);
        shop.ChangeSkin(false);
        // Right after the second call the old preview is still up; it is replaced within 2 s.
        Assert.True(first.activeSelf);
        EngineLoop.Run(2f);
        Assert.True(!first.activeSelf && Slot(shop, 2, 0).preview.activeSelf);
    }

    [Fact]
    public void WatchADChargesBuysAndReportsSegment()
    {
        var shop = Shop(rubies: 500);
        Choose(shop, 0, 2);
        // A purchase count of 7 must be reported as the 4+ segment.
        AccountManager.PurchaseCount = 7;
        shop.WatchAD();
        EngineLoop.Run(0.1f);
        // Completes the rewarded sequence; the page price of 100 gems comes off the 500 for 400
        // left.
        shop.AddRubies(false);
        Assert.Equal(new[] { "IronSourceManager.Invoke(RewardSequencePackage)" }, IronSourceManager.Calls);
        Assert.Equal(400, PlayerRecord.Rubies);
        Assert.Equal(new[] { 2 }, Unlocked(shop));
        Assert.Contains("Adjust.SendEventWithValue(outgo_ad_skin, customer_user_segment=4+)", Adjust.Calls);
    }

    [Fact]
    public void ExitShopOffersInItsWindowElseSoundAndVipChangesOnBuyExitAndButtons()
    {
        var shop = Shop();
        // A stamp equal to the offer counter puts the exit inside the offer window.
        AccountManager.BoughtBuyButtonTime = TimeLimitedOfferManager.Instance.counter;
        shop.ExitShop();
        Assert.Contains("POPUP_SPECIAL_OFFER_UI+", popups);
        Assert.Contains("HOMEUI+", popups);
        Assert.False(shop.gameObject.activeSelf);

        popups.Clear();
        AudioHandler.soundsOn = true;
        // Moving the stamp 200 back leaves the window, so exit plays the click sound instead of
        // the offer.
        AccountManager.BoughtBuyButtonTime -= 200;
        shop.ExitShop();
        Assert.DoesNotContain("POPUP_SPECIAL_OFFER_UI+", popups);
        Assert.Equal("EXIT_BUTTON_CLICK", sounds.soundSource.PlayedOneShots.Single().name);

        shop.OnBuy();
        PlayerPrefs.SetInt("Purchased_vip", 1);
        shop.OnBuy();
        // Two purchases, but the spend event is logged only once.
        Assert.Single(FirebaseAnalytics.Calls, "FirebaseAnalytics.LogEvent(IAP, {action=spend, label=skins, value=0})");
        // With VIP bought, leaving the shop ends on the VIP popup.
        shop.ExitShop();
        Assert.Equal("POPUP_VIP_UI+", popups.Last());
        shop.gameObject.SetActive(true);
        EngineLoop.Run(0.1f);
        // On the next open the VIP state marks both buy buttons purchased and turns the exit
        // button off.
        Assert.True(shop.buyButton.purchased && shop.watchADButton.purchased && !shop.exitButton.interactable);
    }

    [Fact]
    public void ChangeCategorySwapsTabsAfterFadeAndUnlockAllTakesItForTenGems()
    {
        // Two categories and 50 gems.
        var shop = Shop(2, 50);
        shop.ChangeCategory(1);
        // After the 1.1 s fade the new category's disabled tab is hidden.
        EngineLoop.Run(1.1f);
        Assert.False(shop.disabledTabs[1].activeSelf);

        shop.disabledTabs[1].SetActive(true);
        // Choosing the category already shown leaves the tab as it is.
        shop.ChangeCategory(1);
        EngineLoop.Run(1.1f);
        Assert.True(shop.disabledTabs[1].activeSelf);

        shop.UnlockAll();
        EngineLoop.Run(2.5f);
        // Unlocking all applies to the shown category only: all 6 * 4 = 24 items of category 1,
        // none of category 0, for 10 gems, 50 down to 40.
        Assert.Equal((24, 0, 40), (Unlocked(shop, 1).Length, Unlocked(shop).Length, PlayerRecord.Rubies));

        // Tapping a slot on page 4 scrolls to it at 4 * -1150 = -4600.
        Slot(shop, 4, 0).OnPointerDown(new PointerEventData(null));
        EngineLoop.Run(1.1f);
        Assert.Equal(-4600f, PageX(shop), 3);
        shop.ChangeCategory(1);
        EngineLoop.Run(1.1f);
        // The category call brings the pages back to 0 and leaves tab 0's disabled look fully
        // shown.
        Assert.Equal(0f, PageX(shop), 3);
        Assert.True(shop.disabledTabs[0].activeSelf && shop.disabledTabs[0].GetComponent<CanvasGroup>().alpha == 1);
    }

    [Fact]
    public void LockedSlotOpensPriceBoxWithTheAdButtonOnlyWhenGemsCoverThePriceAndBuyTakesThatItem()
    {
        var shop = Shop(rubies: 1000);
        Choose(shop, 0, 0);
        var slot = Slot(shop, 3, 1);
        // A price of 1250 against 1000 gems lets only the buy button act, and the price shows with
        // a thousands separator.
        shop.categories[0].pages[3].price[0] = 1250;
        // Tapping the slot on page 3 scrolls to 3 * -1150 = -3450 and opens the price box.
        slot.OnPointerDown(new PointerEventData(null));
        EngineLoop.Run(0.6f);
        Assert.Equal(-3450f, PageX(shop), 3);
        Assert.Equal((true, false, "1,250"), (shop.buyButton.interactable, shop.watchADButton.interactable, shop.priceText.text));

        // Gems equal to the price are enough to enable the ad button.
        DataManager.instance.ruby = 1250;
        shop.UpdateButtons();
        Assert.True(shop.watchADButton.interactable);

        // Once the page is unlocked both buttons turn off and the price is hidden.
        shop.categories[0].pages[3].locked = false;
        shop.UpdateButtons();
        Assert.False(shop.watchADButton.interactable || shop.buyButton.interactable || shop.priceText.gameObject.activeSelf);
        shop.Buy();
        // Buy takes the tapped item, page 3, item 1 = 13, not the one chosen earlier.
        Assert.Equal(new[] { 13 }, Unlocked(shop));
    }

    [Fact]
    public void SlotsShowLockStateAndAnUnlockedOneSelectsAndHighlightsLater()
    {
        var shop = Shop();
        var slot = Slot(shop, 0, 1);
        // A locked slot shows the locked icon, the locked background and the cross.
        Assert.Equal((slot.item.lockedIcon, shop.lockedSlot, shop.lockedCrossSprite), (slot.icon.sprite, slot.background.sprite, slot.lockedImage.sprite));
        slot.VizualizeUnlock();
        // Locked slots are drawn at 0.7 alpha.
        Assert.Equal(0.7f, slot.icon.color.a, 3);

        slot.item.UnlockSkin(true);
        slot.item.UnlockSkin(false);
        // Unlock, lock, unlock must leave the item's name listed just once.
        slot.item.UnlockSkin(true);
        Assert.Same(slot.item.unlockedIcon, slot.icon.sprite);
        Assert.Equal(new[] { "skin001" }, PlayerRecord.unlockedItems);
        slot.VizualizeUnlock();
        Assert.Equal((shop.normalSlotHighlight, false), (slot.highlight.sprite, slot.lockedImage.gameObject.activeSelf));
        Assert.Equal(1f, slot.icon.color.a, 3);

        // With the SKINS type, a tap on an owned slot selects it and saves its name under
        // Category_0.
        shop.type = Type.SKINS;
        slot.OnPointerDown(new PointerEventData(null));
        // The later call by name does not replace the tapped selection.
        shop.SelectItem("skin002");
        Assert.Equal((slot.item, "skin001", 1), (shop.selectedItemObject, PlayerPrefs.GetString("Category_0"), shop.slotIndexSelected));
        EngineLoop.Run(0.45f);
        // The highlight fades toward white, then takes the page colour (red) by about 1 s.
        Assert.Equal(new Color(1, 1, 1, 0.8f), slot.highlight.color);
        EngineLoop.Run(0.6f);
        Assert.Equal(new Color(1, 0, 0, 0.8f), slot.highlight.color);
    }

    [Fact]
    public void PageOnEnableResetsLookAndSlotHighlightSelectUnselectExit()
    {
        var slot = Slot(Shop(), 0, 0);
        var page = slot.page;
        page.gameObject.SetActive(false);
        (page.transform.localScale, page.pagePosition, page.pageColor) = (Vector3.zero, 1150, new Color(1, 1, 1, 0.5f));
        page.gameObject.SetActive(true);
        // Enabling restores unit scale, places the page at its pagePosition and paints the image
        // in its colour.
        Assert.Equal((Vector3.one, new Vector2(1150, 0), page.pageColor), (page.transform.localScale, ((RectTransform)page.transform).anchoredPosition, page.pageImage.color));

        slot.HighlightSlot();
        EngineLoop.Run(0.6f);
        Assert.Equal(new Color(0.9f, 0.9f, 0.9f, 0.4f), slot.highlight.color);

        // Select shows the item's own colour in the highlight.
        slot.item.color = Color.blue;
        slot.Select();
        Assert.Equal((true, Color.blue), (slot.selected, slot.highlight.color));
        slot.Unselect();
        EngineLoop.Run(0.5f);
        Assert.False(slot.selected);
        // Unselect leaves the highlight at 0.8 alpha.
        Assert.Equal(0.8f, slot.highlight.color.a, 3);

        slot.ExitShop();
        Assert.False(slot.GetComponent<Image>().raycastTarget);
    }

    /// <summary>
    /// Builds one tile as the screen's prefab: a CanvasGroup plus the texts, images and button a
    /// tile fills.
    /// </summary>
    UIToolHandler HandlerPrefab(Transform parent)
    {
        var h = UI<UIToolHandler>(parent);
        var t = h.transform;
        h.canvas = h.gameObject.AddComponent<CanvasGroup>();
        (h.procedureName, h.unlockDayText, h.unlockDayGroup, h.infoButton) = (UI<TextMeshProUGUI>(t), UI<TextMeshProUGUI>(t), UI<CanvasGroup>(t), UI<Button>(t));
        (h.procedureImage, h.procedureLocked, h.selectIcon) = (UI<Image>(t), UI<Image>(t), UI<Image>(t));
        return h;
    }

    static UIToolObject Tool(string name, int skins, int index = 0)
    {
        var tool = ScriptableObject.CreateInstance<UIToolObject>();
        (tool.name, tool.index) = (name, index);
        // Skins are named tool name plus index, e.g. tool02 is skin 2 of tool0.
        tool.toolUpgrades = Enumerable.Range(0, skins).Select(i => new UIToolObject.UISkinInfo { skinName = name + i, icon = NewSprite() }).ToList();
        return tool;
    }

    // The tools screen and its cells: two tool pages of ten tiles, a skin page a tool.
    void Tools(int count, int skins)
    {
        Services();
        tools = Scene.Add<UITools>("tools");
        var t = tools.transform;
        // The cells component links back to the screen it fills.
        tools.gameObject.AddComponent<UICells>().tools = tools;
        (tools.toolHandlerPrefab, tools.skinHandlerPrefab) = (HandlerPrefab(t).gameObject, HandlerPrefab(t).gameObject);
        tools.allTools = Enumerable.Range(0, count).Select(i => Tool("tool" + i, skins, i)).ToList();
        tools.pages = new[] { UI<RectTransform>(t), UI<RectTransform>(t) };
        tools.skinPages = Enumerable.Range(0, count).Select(i => UI<RectTransform>(t)).ToArray();
        (tools.toolsGroup, tools.panel, tools.toolNameText, tools.newToolMarker) = (UI<CanvasGroup>(t), UI<RectTransform>(t), UI<TextMeshProUGUI>(t), UI<RectTransform>(t));
        // The panel height of 200 is the size the skin-panel moves are measured against.
        tools.panel.sizeDelta = new Vector2(100, 200);
        tools.gameObject.SetActive(true);
        // Initialize runs after waking, once every list above is set.
        tools.Initialize();
    }

    /// <summary>
    /// Tile i is child i % 10 of page i / 10, so tile 11 is child 1 of page 1.
    /// </summary>
    UIToolHandler Tile(int i) => tools.pages[i / 10].GetChild(i % 10).GetComponent<UIToolHandler>();
    UIToolHandler SkinTile(int tool, int skin) => tools.toolSkinHandlers.Find(h => h.toolInfo == tools.allTools[tool] && h.skinIndex == skin);

    [Fact]
    public void InitializeLaysTenAPageAndLoadsThenCreateToolHandlerFillsFreeCells()
    {
        // Saved data owns only tool 10 and only tool 3's first skin, read when the screen
        // initialises.
        SaveHandler.manager.data.toolUnlocked = Enumerable.Range(0, 11).Select(i => i == 10).ToArray();
        SaveHandler.manager.data.toolSkinUnlocked = Enumerable.Range(0, 11).Select(i => new[] { i == 3 }).ToArray();
        Tools(11, 1);
        // Eleven tools fill the first page with ten tiles and put one on the second.
        Assert.Equal(new[] { 10, 1 }, tools.pages.Select(p => p.childCount));
        Assert.Equal(new[] { 10, 1 }, tools.skinPages.Take(2).Select(p => p.childCount));
        Assert.Equal(new[] { "tool10" }, tools.allTools.Where(x => x.unlocked).Select(x => x.name));
        Assert.False(Tile(10).procedureLocked.enabled);
        Assert.Equal(new[] { "tool3" }, tools.allTools.Where(x => x.toolUpgrades[0].unlocked).Select(x => x.name));

        var extra = Tool("extra", 0);
        extra.info = UI<Animator>(tools.transform);
        extra.info.SetBool("open", true);
        tools.allTools.Add(extra);
        // The added tool takes the next free cell, tile 11.
        tools.CreateToolHandler(extra);
        Assert.Equal("extra", Tile(11).procedureName.text);
        // The tile's info button closes the tool's open info animator.
        Tile(11).infoButton.onClick.Invoke();
        Assert.False(extra.info.GetBool("open"));
        // Nine more tools, but only 20 cells exist, so the pages stop at 10 each.
        for (int i = 0; i < 9; i++)
            tools.CreateToolHandler(Tool("more", 0));
        Assert.Equal(20, tools.pages.Sum(p => p.childCount));
    }

    [Fact]
    public void UnlockSkinsMarkNewOnceThenUnlockToolSavesLoadsBackAndUnlockAll()
    {
        Tools(2, 10);
        tools.UnlockSkin(tools.allTools[1].toolUpgrades[4]);
        tools.UnlockSkin(tools.allTools[1].toolUpgrades[5]);
        // Unlocking by name with false adds no new mark, so tool1 is the only tool listed, once.
        tools.UnlockSkin("tool02", false);
        Assert.Equal(new[] { "tool1" }, SkinSelection.newSkins);
        tools.newToolMarker.gameObject.SetActive(false);
        // With a new skin listed, the check shows the marker again.
        tools.CheckNewSkins();
        Assert.True(tools.newToolMarker.gameObject.activeSelf);

        tools.UnlockTool("tool1");
        // Unlocking tool1 unlocks its tile, and the whole saved text is compared.
        Assert.Equal((false, "0,1;01;0010000000|0000110000", tools.allTools[1]), (Tile(1).procedureLocked.enabled, PlayerPrefs.GetString("Tools"), tools.GetTool("tool1")));

        // Destroying the save manager makes LoadData read back the saved text.
        UnityEngine.Object.Destroy(SaveHandler.manager.gameObject);
        EngineLoop.Step();
        tools.allTools[1].unlocked = tools.allTools[1].toolUpgrades[5].unlocked = false;
        tools.LoadData();
        Assert.True(tools.allTools[1].unlocked && tools.allTools[1].toolUpgrades[5].unlocked);
        Assert.False(tools.allTools[0].unlocked || tools.allTools[0].toolUpgrades[9].unlocked);

        // Unlocking all writes every tool and skin as owned.
        tools.UnlockAll();
        Assert.Equal("0,1;11;1111111111|1111111111", PlayerPrefs.GetString("Tools"));
    }

    [Fact]
    public void SelectSkinThenShowToolSkinsAndBackToTools()
    {
        Tools(2, 3);
        tools.SelectSkin(tools.allTools[1].toolUpgrades[2]);
        // Selecting a skin sets its tool's current skin index.
        Assert.Equal(2, tools.allTools[1].currentTool);
        // Clicking a skin tile selects that skin on its own tool.
        SkinTile(0, 1).OnPointerClick(new PointerEventData(null));
        Assert.Equal(1, tools.allTools[0].currentTool);
        // Selecting by tool name goes back to skin 0.
        tools.SelectSkin("tool1");
        Assert.Equal(0, tools.allTools[1].currentTool);

        tools.ShowToolSkins(Tile(1));
        EngineLoop.Run(0.4f);
        // The skin panel holds one tile per skin of the shown tool and shows its name.
        Assert.Equal((3, "tool1"), (tools.toolSkinHandlers.Count(h => h.toolInfo == tools.allTools[1]), tools.toolNameText.text));
        Assert.Equal(-100f, tools.panel.position.y, 3);

        tools.pages[0].localPosition = new Vector3(10, 20);
        tools.BackToTools();
        EngineLoop.Run(0.4f);
        // Going back puts the panel 100 above the first page: (10, 20) becomes (10, 120).
        Assert.Equal(new Vector3(10, 120), tools.panel.position);
        tools.UnlockSkin(tools.allTools[1].toolUpgrades[2]);
        tools.UnlockTool("tool1");
        // Skin unlock plus tool unlock appear in the saved text.
        Assert.Equal("0,1;01;000|001", PlayerPrefs.GetString("Tools"));
    }

    [Fact]
    public void RandomSkinSkipsBannedAndScreenSlidesInThenOutToPlaying()
    {
        Tools(1, 3);
        // Only tool02 is left unbanned, so it is returned.
        Assert.Equal("tool02", tools.GetRandomSkin(new List<string> { "tool00", "tool01" }).skinName);
        Assert.Null(tools.GetRandomSkin(new List<string> { "tool00", "tool01", "tool02" }));

        tools.gameObject.SetActive(false);
        tools.toolsGroup.transform.position = new Vector3(500, 0);
        // With time scale 0 the slide still finishes, so Show does not run on scaled time.
        Time.timeScale = 0;
        tools.Show();
        EngineLoop.Run(0.4f);
        Assert.True(tools.gameObject.activeSelf);
        Assert.Equal(0f, tools.toolsGroup.transform.position.x, 3);

        tools.Hide();
        EngineLoop.Run(0.4f);
        // Hide slides the group out to x 4000 and shows the game module again.
        Assert.Equal(4000f, tools.toolsGroup.transform.position.x, 3);
        Assert.True(ui.gameModule.gameObject.activeSelf);
    }

    [Fact]
    public void TilesFillRefreshHideFlashTheDayAndOpenFromTheUnlockDay()
    {
        // Screen-wide managers the tiles read are added before the tools screen is built.
        var gm = Scene.Add<GM>("gm");
        gm.gameObject.SetActive(true);
        var upgrades = Scene.Add<UpgradeSystem>();
        Tools(2, 3);
        var (other, tile) = (Tile(0), Tile(1));
        // A locked tile shows its first skin's icon and the lock; a skin tile shows its own skin.
        Assert.Equal((tools.allTools[0].toolUpgrades[0].icon, true, tools.allTools[0].toolUpgrades[2].icon), (other.procedureImage.sprite, other.procedureLocked.enabled, SkinTile(0, 2).procedureImage.sprite));

        upgrades.startingTool = upgrades.challengeTool = tools.allTools[1];
        upgrades.gameObject.SetActive(true);
        (other.markerIcon, tile.markerIcon) = (UI<Image>(other.transform), UI<Image>(tile.transform));
        tile.markerIcon.gameObject.SetActive(false);
        (tools.allTools[1].unlocked, tools.allTools[1].currentTool, tools.allTools[1].unlockDay) = (true, -1, 4);
        other.RefreshUI();
        tile.RefreshUI();
        // Only the tile of the tool the upgrade system uses shows the marker; it has no lock or
        // select icon and reads DAY 4.
        Assert.Equal((false, true, false, false, "DAY 4"), (other.markerIcon.gameObject.activeSelf, tile.markerIcon.gameObject.activeSelf, tile.procedureLocked.enabled, tile.selectIcon.gameObject.activeSelf, tile.unlockDayText.text));
        tile.Hide();
        Assert.Equal(0f, tile.canvas.alpha);
        tile.Show();
        Assert.Equal(1f, tile.canvas.alpha);

        // ShowDay hides the picture briefly, brings it back by 1.6 s and fades the day group to 0.
        other.ShowDay();
        EngineLoop.Run(0.3f);
        Assert.False(other.procedureImage.gameObject.activeSelf);
        EngineLoop.Run(1.3f);
        Assert.True(other.procedureImage.gameObject.activeSelf);
        Assert.Equal(0f, other.unlockDayGroup.alpha, 3);
        other.procedureLocked.gameObject.SetActive(false);
        // Without the lock shown, ShowDay leaves the day group hidden.
        other.ShowDay();
        Assert.False(other.unlockDayGroup.gameObject.activeSelf);

        var go = Scene.Inactive("growth");
        var arcade = go.AddComponent<ArcadeUIHandler>();
        var construction = go.AddComponent<UIConstructionMode>();
        go.AddComponent<GrowthPanel>();
        var panelTile = HandlerPrefab(go.transform);
        panelTile.toolInfo = tools.allTools[0];
        go.SetActive(true);
        tools.allTools[0].unlockDay = 2;
        // The tool's unlock day is 2 and the saved day is not yet 2, so nothing opens.
        other.OpenProcedure();
        Assert.Null(arcade.selectedTool);
        PlayerPrefs.SetInt("Day", 2);
        other.OpenProcedure();
        // On day 2 the tool is handed to both the arcade and construction screens, and the panel
        // tile shows its day.
        Assert.Equal((tools.allTools[0], tools.allTools[0], "DAY 2"), (arcade.selectedTool, construction.selectedTool, panelTile.unlockDayText.text));
    }

    [Fact]
    public void ToolUnlockSkinSavesOnceAndCallsBack()
    {
        var tool = Tool("Saw", 3);
        int calls = 0;
        tool.onSkinUnlock = () => calls++;
        Assert.Null(tool.GetActualInfo());
        // Skin 2 and Saw1 are new and call back; skin 2 again, index 5 past the three skins and an
        // unknown name do not, giving 2 calls.
        tool.UnlockSkin(2);
        tool.UnlockSkin("Saw1");
        tool.UnlockSkin(2);
        tool.UnlockSkin(5);
        tool.UnlockSkin("none");
        // GetActualInfo gives skin 1, and the tool name is saved once.
        Assert.Equal((2, tool.toolUpgrades[1], "Saw,"), (calls, tool.GetActualInfo(), PlayerPrefs.GetString("UnlockedTools")));
        tool.SelectTool(2);
        Assert.Same(tool.toolUpgrades[2], tool.GetActualInfo());
    }

    [Fact]
    public void DaySettingsPickTheRangeOfTheDay()
    {
        var settings = ScriptableObject.CreateInstance<DaySettings>();
        // Two day ranges, 1-3 and 4-10.
        settings.daysBalanceTable = new[] { new Vector2Int(1, 3), new Vector2Int(4, 10) }.Select(r => new DaySettings.DifficultySettings { stages = r }).ToList();
        // Day 11 falls in no range, so null comes back.
        Assert.Null(settings.GetActualSettings(11));

        var game = Scene.Add<HyperCasual.Runner.Game>();
        game.settings = settings;
        game.gameObject.SetActive(true);
        // Without a saved day the first range applies; day 4 selects the second.
        Assert.Same(settings.daysBalanceTable[0], DaySettings.GetSettings().GetActualSettings());
        PlayerPrefs.SetInt("Day", 4);
        Assert.Same(settings.daysBalanceTable[1], DaySettings.GetSettings().GetActualSettings());
    }
}
