using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using DaySettings = HyperCasual.Core.Settings;

public class ShopTests : IDisposable
{
    readonly List<string> popups = new List<string>();
    UIManager ui;
    AudioHandler sounds;
    Animator skinsAnimator;
    UITools tools;

    public ShopTests()
    {
        EngineLoop.Reset();
        PlayerRecord.shopLoaded = null;
        PlayerRecord.unlockedItems.Clear();
        SkinSelection.newSkins.Clear();
        UIEvents.onPopup += OnPopup;
    }

    public void Dispose() => UIEvents.onPopup -= OnPopup;
    void OnPopup(GEM popup, bool show) => popups.Add(popup + (show ? "+" : "-"));

    static T UI<T>(Transform parent) where T : Component
    {
        var go = new GameObject("ui");
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static Sprite NewSprite() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
    static float X(RectTransform rect) => rect.anchoredPosition.x;

    // Gems and their label, audio, the dashboard and the offers the shop reaches.
    void Services(int rubies = 0)
    {
        PlayerPrefs.SetInt("ruby", rubies);
        var go = Scene.Inactive("services");
        go.AddComponent<DataManager>();
        go.AddComponent<LevelManager>();
        ui = go.AddComponent<UIManager>();
        ui.moneyText = go.AddComponent<CanvasGroup>();
        ui.rubiesText = UI<TextMeshProUGUI>(go.transform);
        ui.gameModule = UI<UIGame>(go.transform);
        ui.gameModule.gameObject.SetActive(false);
        sounds = go.AddComponent<AudioHandler>();
        sounds.soundSource = go.AddComponent<AudioSource>();
        sounds.clips = new Dictionary<string, AudioClip> { ["EXIT_BUTTON_CLICK"] = AudioClip.Create("EXIT_BUTTON_CLICK", 1, 1, 1, false) };
        go.AddComponent<AudioManager>();
        skinsAnimator = UI<Dashboard>(go.transform).gameObject.AddComponent<Animator>();
        skinsAnimator.name = "Skins_Animator";
        go.AddComponent<TimeLimitedOfferManager>().offers = Enumerable.Range(0, 5).Select(i => new TimeLimitedOfferManager.Offer { itemId = "offer" + i }).ToList();
        go.SetActive(true);
    }

    // Six pages a category, four items a page at 100 gems; opened as a scene load does.
    UIShop Shop(int categories = 1, int rubies = 0, Action setup = null)
    {
        Services(rubies);
        setup?.Invoke();
        var shop = Scene.Add<UIShop>("shop");
        var t = shop.transform;
        shop.currentCategory = 0;
        (shop.pagesRect, shop.previewHolder) = (UI<RectTransform>(t), UI<RectTransform>(t));
        shop.previews = new[] { shop.pagesRect.gameObject };
        shop.selectEffect = UI<ParticleSystem>(t);
        shop.buttonGroup = UI<CanvasGroup>(t);
        shop.priceBox = shop.buttonGroup.gameObject.AddComponent<UIPriceBox>();
        shop.priceBox.shop = shop;
        (shop.buyButton, shop.watchADButton) = (UI<UIPerfectButton>(t), UI<UIPerfectButton>(t));
        (shop.buyButton.button, shop.watchADButton.button, shop.exitButton) = (UI<Button>(t), UI<Button>(t), UI<Button>(t));
        (shop.priceText, shop.lockedText, shop.scroll) = (UI<TextMeshProUGUI>(t), UI<TextMeshProUGUI>(t), UI<ScrollRect>(t));
        (shop.lockedSlot, shop.lockedSlotHighlight, shop.lockedCrossSprite, shop.normalSlot, shop.normalSlotHighlight) = (NewSprite(), NewSprite(), NewSprite(), NewSprite(), NewSprite());
        shop.categories = new List<UIShop.ShopCategory>();
        for (int c = 0; c < categories; c++)
        {
            shop.toggles.Add(UI<Toggle>(t));
            shop.enabledTabs.Add(UI<CanvasGroup>(t).gameObject);
            shop.disabledTabs.Add(UI<CanvasGroup>(t).gameObject);
            var category = new UIShop.ShopCategory { pages = new UIShop.ShopPage[6] };
            for (int p = 0; p < 6; p++)
            {
                var pageUI = UI<UIShopPage>(shop.pagesRect);
                (pageUI.pageImage, pageUI.pageColor) = (UI<Image>(pageUI.transform), Color.red);
                var page = category.pages[p] = new UIShop.ShopPage { items = new List<UIShopItem>(), price = new[] { 100 }, pageUI = pageUI, locked = true };
                for (int i = 0; i < 4; i++)
                {
                    var item = ScriptableObject.CreateInstance<UIShopItem>();
                    (item.name, item.lockedIcon, item.unlockedIcon) = ($"skin{c}{p}{i}", NewSprite(), NewSprite());
                    page.items.Add(item);
                    var slot = UI<UIShopSlot>(pageUI.transform);
                    slot.gameObject.AddComponent<Image>();
                    var images = Enumerable.Range(0, 5).Select(_ => UI<Image>(slot.transform)).ToArray();
                    (slot.icon, slot.background, slot.highlight, slot.lockedImage, slot.curtain) = (images[0], images[1], images[2], images[3], images[4]);
                    slot.preview = UI<RectTransform>(slot.transform).gameObject;
                    slot.preview.SetActive(false);
                    (slot.item, slot.page, slot.shop) = (item, pageUI, shop);
                    pageUI.slots.Add(slot);
                }
            }
            shop.categories.Add(category);
        }
        shop.gameObject.SetActive(true);
        EngineLoop.Run(0.1f);
        return shop;
    }

    static UIShopItem Item(UIShop shop, int page, int item, int category = 0) => shop.categories[category].pages[page].items[item];
    static UIShopSlot Slot(UIShop shop, int page, int item) => Item(shop, page, item).usedSlot;

    // Indexes of the unlocked items across the category's pages.
    static int[] Unlocked(UIShop shop, int category = 0) => shop.categories[category].pages.SelectMany(p => p.items).Select((item, i) => item.unlocked ? i : -1).Where(i => i >= 0).ToArray();

    static void Choose(UIShop shop, int page, int item)
    {
        shop.selectedItemObject = Item(shop, page, item);
        shop.categories[0].selectedItem = shop.selectedItemObject.name;
        shop.currentPage = page;
    }

    [Fact]
    public void OnEnableLoadsOwnedSkinsBehindLoadingAndStampsTheOfferOnce()
    {
        PlayerPrefs.SetString("SHOP_CATEGORY_0", "LOCK!0!1!1.UNLOCK!0!2!4.");
        var shop = Shop(setup: () => TimeLimitedOfferManager.Instance.realBuyButtonEnabled = true);

        Assert.Equal(new[] { 7 }, Unlocked(shop));
        Assert.Equal("LOADINGSCREEN+", popups[0]);
        Assert.Equal("LOADINGSCREEN-", popups.Last());
        Assert.Equal("offer3", shop.buyButton.itemId);
        Assert.False(shop.buyButton.purchased);
        Assert.True(shop.exitButton.interactable);
        Assert.Equal(TimeLimitedOfferManager.Instance.counter, AccountManager.BoughtBuyButtonTime);

        AccountManager.BoughtBuyButtonTime = 5;
        shop.gameObject.SetActive(false);
        shop.gameObject.SetActive(true);
        EngineLoop.Run(0.1f);
        Assert.Equal(5, AccountManager.BoughtBuyButtonTime);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void OnEnableForVipMarksButtonsPurchased()
    {
        PlayerPrefs.SetString("SHOP_CATEGORY_0", "UNLOCK!0!2!4.");
        PlayerPrefs.SetInt("Purchased_vip", 1);
        var shop = Shop();

        Assert.Equal(new[] { 7 }, Unlocked(shop));
        Assert.True(shop.buyButton.purchased && shop.watchADButton.purchased);
        Assert.False(shop.exitButton.interactable);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LoadCategoryLocksOnceThenAddsUnlocks()
    {
        var shop = Shop();
        PlayerRecord.shopLoaded[0] = false;
        Item(shop, 0, 0).UnlockSkin(true);

        shop.LoadCategory("skin013", ",0.2.3", 0);
        Assert.Equal(new[] { 7 }, Unlocked(shop));
        Assert.Equal("skin013", shop.categories[0].selectedItem);

        Item(shop, 5, 0).UnlockSkin(true);
        shop.LoadCategory("skin013", ",0.1.2", 0);
        Assert.Equal(new[] { 2, 7, 20 }, Unlocked(shop));
    }

    [Fact]
    public void FingerDragMovesPagesAndReleaseSwipes()
    {
        var shop = Shop();
        Input.mousePosition = new Vector3(600, 0);
        shop.OnFingerStartDrag();
        Input.mousePosition = new Vector3(550, 0);
        shop.OnFingerDrag();
        Assert.Equal(-100f, X(shop.pagesRect), 3);

        shop.OnFingerRelease();
        EngineLoop.Run(0.6f);
        Assert.Equal(1, shop.currentPage);
        Assert.Equal(-1150f, X(shop.pagesRect), 3);
        Assert.Equal(-1f, X(shop.previewHolder), 3);

        shop.OnFingerStartDrag();
        Input.mousePosition = new Vector3(700, 0);
        shop.OnFingerRelease();
        EngineLoop.Run(0.6f);
        Assert.Equal(0f, X(shop.pagesRect), 3);
    }

    [Fact]
    public void BuyUnlocksThePageAndBlocksButtonsFor4_5s()
    {
        var shop = Shop();
        Choose(shop, 1, 3);

        shop.Buy();
        Assert.Equal(new[] { 7 }, Unlocked(shop));
        Assert.False(shop.categories[0].pages[1].locked);
        Assert.True(skinsAnimator.GetCurrentAnimatorStateInfo(0).IsName("SkinUnlock_Anim"));
        EngineLoop.Run(4.4f);
        Assert.False(shop.buttonGroup.interactable);
        EngineLoop.Run(0.2f);
        Assert.True(shop.buttonGroup.interactable && shop.buttonGroup.blocksRaycasts);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RandomSlotSkipsUnlockedAndBanned()
    {
        var shop = Shop();
        shop.categories[0].pages.SelectMany(p => p.items).ToList().ForEach(i => i.UnlockSkin(true));
        Item(shop, 0, 0).UnlockSkin(false);
        Item(shop, 2, 1).UnlockSkin(false);

        Assert.Same(Slot(shop, 2, 1), shop.RandomSlot(0, new[] { "1.1" }));
        Assert.Null(shop.RandomSlot(0, new[] { "1.1", "3.2" }));
    }

    [Fact]
    public void BuyInstantBuysOrSelectsTheNamedSlot()
    {
        var shop = Shop();
        Choose(shop, 0, 1);
        shop.BuyInstant(false);
        EngineLoop.Run(2.5f);
        Assert.Equal(new[] { 1 }, Unlocked(shop));
        Assert.Equal("LOADINGSCREEN-", popups.Last());

        Item(shop, 2, 1).UnlockSkin(true);
        shop.BuyInstant(true, 0, "0.3.2");
        EngineLoop.Run(0.5f);
        Assert.Equal("skin021", shop.categories[0].selectedItem);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SelectItemTakesOnlyUnlockedAndSaves()
    {
        var shop = Shop();
        Item(shop, 4, 2).UnlockSkin(true);
        shop.SelectItem("skin042");
        shop.SelectItem("skin043");

        Assert.Same(Item(shop, 4, 2), shop.selectedItemObject);
        Assert.Equal("skin042", PlayerPrefs.GetString("Category_0"));
    }

    [Fact]
    public void AdButtonOnlyWhenGemsCoverThePrice()
    {
        var shop = Shop(rubies: 1000);
        shop.categories[0].pages[0].price[0] = 1250;
        shop.UpdateButtons();
        Assert.False(shop.watchADButton.interactable);
        Assert.True(shop.buyButton.interactable);
        Assert.Equal("1,250", shop.priceText.text);

        DataManager.instance.ruby = 1250;
        shop.UpdateButtons();
        Assert.True(shop.watchADButton.interactable);

        shop.categories[0].pages[0].locked = false;
        shop.UpdateButtons();
        Assert.False(shop.watchADButton.interactable || shop.buyButton.interactable || shop.priceText.gameObject.activeSelf);
    }

    [Fact]
    public void ChangeSkinShowsPreviewAtGlobalIndex()
    {
        var shop = Shop();
        Choose(shop, 1, 1);
        shop.ChangeSkin(true);
        var first = Slot(shop, 1, 1).preview;
        Assert.True(first.activeSelf);

        Choose(shop, 2, 0);
        shop.ChangeSkin(false);
        Assert.True(first.activeSelf);
        EngineLoop.Run(2f);
        Assert.False(first.activeSelf);
        Assert.True(Slot(shop, 2, 0).preview.activeSelf);
        Assert.Equal(1f, Slot(shop, 2, 0).preview.transform.localScale.x, 3);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void OnBuyReportsSpendExceptForVip()
    {
        var shop = Shop();
        shop.OnBuy();
        PlayerPrefs.SetInt("Purchased_vip", 1);
        shop.OnBuy();
        Assert.Equal(new[] { "FirebaseAnalytics.LogEvent(IAP, {action=spend, label=skins, value=0})" }, FirebaseAnalytics.Calls);
    }

    [Fact]
    public void SavedShopDataLoadsBackAndResetsTabs()
    {
        var shop = Shop(2);
        shop.categories[1].selectedItem = "skin100";
        Item(shop, 0, 0).UnlockSkin(true);
        Item(shop, 5, 3).UnlockSkin(true);
        shop.SaveData();
        string data = PlayerPrefs.GetString("SHOP_CATEGORY_0");
        Assert.StartsWith("UNLOCK!0!1!1.LOCK!0!1!2.", data);
        Assert.Equal(shop.ExportShopData(1), PlayerPrefs.GetString("SHOP_CATEGORY_1"));
        Assert.Equal("skin100", PlayerPrefs.GetString("Category_1"));

        shop.categories[0].pages.SelectMany(p => p.items).ToList().ForEach(i => i.UnlockSkin(true));
        shop.enabledTabs[0].SetActive(true);
        shop.LoadShopData(data);
        Assert.Equal(new[] { 0, 23 }, Unlocked(shop));
        Assert.False(shop.enabledTabs[0].activeSelf || shop.scroll.horizontal);
        Assert.True(shop.disabledTabs[0].activeSelf && shop.toggles[0].isOn);
    }

    [Fact]
    public void WatchADChargesBuysAndReportsSegment()
    {
        var shop = Shop(rubies: 500);
        Choose(shop, 0, 2);
        AccountManager.PurchaseCount = 7;
        shop.WatchAD();
        EngineLoop.Run(0.1f);
        Assert.Equal(new[] { "IronSourceManager.Invoke(RewardSequencePackage)" }, IronSourceManager.Calls);
        Assert.Equal(400, PlayerRecord.Rubies);
        Assert.Equal(new[] { 2 }, Unlocked(shop));
        Assert.Contains("Adjust.SendEventWithValue(outgo_ad_skin, customer_user_segment=4+)", Adjust.Calls);

        shop.AddRubies(false);
        AccountManager.PurchaseCount = 2;
        shop.AddRubies(true);
        Assert.Equal(300, PlayerRecord.Rubies);
        Assert.EndsWith("segment=2)", Adjust.Calls.Last());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void UnlockAllTheCategoryForTenGems()
    {
        var shop = Shop(2, 50);
        shop.UnlockAll();
        EngineLoop.Run(0.5f);
        Assert.Equal(24, Unlocked(shop).Length);
        Assert.Empty(Unlocked(shop, 1));
        Assert.Equal(40, PlayerRecord.Rubies);
        Assert.Equal("LOADINGSCREEN+", popups.Last());
        EngineLoop.Run(2f);
        Assert.Equal("LOADINGSCREEN-", popups.Last());
    }

    [Fact]
    public void ExitShopOffersInItsWindowElseSound()
    {
        var shop = Shop();
        AccountManager.BoughtBuyButtonTime = TimeLimitedOfferManager.Instance.counter;
        shop.ExitShop();
        Assert.Contains("POPUP_SPECIAL_OFFER_UI+", popups);
        Assert.Contains("HOMEUI+", popups);
        Assert.False(shop.gameObject.activeSelf);

        popups.Clear();
        AudioHandler.soundsOn = true;
        AccountManager.BoughtBuyButtonTime -= 200;
        shop.ExitShop();
        Assert.DoesNotContain("POPUP_SPECIAL_OFFER_UI+", popups);
        Assert.Equal("EXIT_BUTTON_CLICK", sounds.soundSource.PlayedOneShots.Single().name);

        PlayerPrefs.SetInt("Purchased_vip", 1);
        shop.ExitShop();
        Assert.Equal("POPUP_VIP_UI+", popups.Last());
    }

    [Fact]
    public void ChangeCategorySwapsTabsAfterFade()
    {
        var shop = Shop(2);
        shop.ChangeCategory(1);
        EngineLoop.Run(1.1f);
        Assert.Equal(1, shop.currentCategory);
        Assert.True(shop.enabledTabs[1].activeSelf);
        Assert.False(shop.disabledTabs[1].activeSelf);
        Assert.Equal(1f, shop.enabledTabs[1].GetComponent<CanvasGroup>().alpha, 3);
        Assert.Equal(0f, shop.enabledTabs[0].GetComponent<CanvasGroup>().alpha, 3);

        shop.disabledTabs[1].SetActive(true);
        shop.ChangeCategory(1);
        EngineLoop.Run(1.1f);
        Assert.True(shop.disabledTabs[1].activeSelf);
    }

    [Fact]
    public void LockedSlotOpensPriceBoxOnItsPage()
    {
        var shop = Shop(rubies: 1000);
        var slot = Slot(shop, 3, 1);
        slot.OnPointerDown(new PointerEventData(null));
        EngineLoop.Run(0.6f);
        Assert.Same(slot, shop.selectedSlot);
        Assert.Equal(3, shop.currentPage);
        Assert.Equal(-3450f, X(shop.pagesRect), 3);
        Assert.True(shop.buttonGroup.gameObject.activeSelf && shop.watchADButton.interactable);
        Assert.Equal("100", shop.priceText.text);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void UnlockedSlotAppliesAndHighlightsLater()
    {
        var shop = Shop();
        shop.type = Type.SKINS;
        var slot = Slot(shop, 0, 2);
        slot.item.UnlockSkin(true);
        slot.OnPointerDown(new PointerEventData(null));
        Assert.Equal("skin002", shop.categories[0].selectedItem);
        Assert.Equal(2, shop.slotIndexSelected);
        Assert.Same(shop.normalSlot, slot.background.sprite);
        EngineLoop.Run(0.45f);
        Assert.Equal(new Color(1, 1, 1, 0.8f), slot.highlight.color);
        EngineLoop.Run(0.6f);
        Assert.Equal(new Color(1, 0, 0, 0.8f), slot.highlight.color);
        Assert.True(slot.preview.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SlotsShowTheirItemsLockState()
    {
        var shop = Shop();
        var slot = Slot(shop, 0, 1);
        Assert.Same(slot, shop.categories[0].pages[0].pageUI.slots[1]);
        Assert.Same(slot.item.lockedIcon, slot.icon.sprite);
        Assert.Same(shop.lockedSlot, slot.background.sprite);
        Assert.Same(shop.lockedCrossSprite, slot.lockedImage.sprite);
        slot.VizualizeUnlock();
        Assert.Equal(0.7f, slot.icon.color.a, 3);

        slot.item.unlocked = true;
        slot.VizualizeUnlock();
        Assert.Same(shop.normalSlotHighlight, slot.highlight.sprite);
        Assert.False(slot.lockedImage.gameObject.activeSelf);
        Assert.Equal(1f, slot.icon.color.a, 3);
    }

    [Fact]
    public void SlotHighlightSelectUnselectExit()
    {
        var slot = Slot(Shop(), 0, 0);
        slot.HighlightSlot();
        EngineLoop.Run(0.6f);
        Assert.Equal(new Color(1, 0, 0, 0.8f), slot.highlight.color);
        slot.page.pageColor = new Color(1, 1, 1, 0.5f);
        slot.HighlightSlot();
        EngineLoop.Run(0.6f);
        Assert.Equal(new Color(0.9f, 0.9f, 0.9f, 0.4f), slot.highlight.color);

        slot.item.color = Color.blue;
        slot.Select();
        Assert.True(slot.selected);
        Assert.Equal(Color.blue, slot.highlight.color);
        slot.Unselect();
        EngineLoop.Run(0.5f);
        Assert.False(slot.selected);
        Assert.Equal(0.8f, slot.highlight.color.a, 3);

        slot.ExitShop();
        Assert.False(slot.GetComponent<Image>().raycastTarget);
    }

    [Fact]
    public void PageOnEnableResetsLook()
    {
        var page = Slot(Shop(), 0, 0).page;
        page.gameObject.SetActive(false);
        (page.transform.localScale, page.pagePosition, page.pageColor) = (Vector3.zero, 1150, Color.green);
        page.gameObject.SetActive(true);
        Assert.Equal(Vector3.one, page.transform.localScale);
        Assert.Equal(new Vector2(1150, 0), ((RectTransform)page.transform).anchoredPosition);
        Assert.Equal(Color.green, page.pageImage.color);
    }

    [Fact]
    public void ItemUnlockRecordsNameOnce()
    {
        var item = Item(Shop(), 0, 0);
        item.UnlockSkin(true);
        item.UnlockSkin(false);
        item.UnlockSkin(true);
        Assert.Same(item.unlockedIcon, item.usedSlot.icon.sprite);
        Assert.Equal(new[] { "skin000" }, PlayerRecord.unlockedItems);
    }

    UIToolHandler HandlerPrefab(Transform t)
    {
        var h = UI<UIToolHandler>(t);
        h.canvas = h.gameObject.AddComponent<CanvasGroup>();
        (h.procedureName, h.unlockDayText) = (UI<TextMeshProUGUI>(h.transform), UI<TextMeshProUGUI>(h.transform));
        (h.procedureImage, h.procedureLocked, h.selectIcon) = (UI<Image>(h.transform), UI<Image>(h.transform), UI<Image>(h.transform));
        (h.unlockDayGroup, h.infoButton) = (UI<CanvasGroup>(h.transform), UI<Button>(h.transform));
        return h;
    }

    static UIToolObject Tool(string name, int skins, int index = 0)
    {
        var tool = ScriptableObject.CreateInstance<UIToolObject>();
        (tool.name, tool.index) = (name, index);
        tool.toolUpgrades = Enumerable.Range(0, skins).Select(i => new UIToolObject.UISkinInfo { skinName = name + i, icon = NewSprite() }).ToList();
        return tool;
    }

    // The tools screen and its cells: two tool pages of ten tiles, a skin page a tool.
    void Tools(int count, int skins)
    {
        Services();
        tools = Scene.Add<UITools>("tools");
        var t = tools.transform;
        tools.gameObject.AddComponent<UICells>().tools = tools;
        var prefabs = UI<RectTransform>(t);
        tools.toolHandlerPrefab = HandlerPrefab(prefabs).gameObject;
        tools.skinHandlerPrefab = HandlerPrefab(prefabs).gameObject;
        tools.allTools = Enumerable.Range(0, count).Select(i => Tool("tool" + i, skins, i)).ToList();
        tools.pages = new[] { UI<RectTransform>(t), UI<RectTransform>(t) };
        tools.skinPages = Enumerable.Range(0, count).Select(i => UI<RectTransform>(t)).ToArray();
        (tools.toolsGroup, tools.panel) = (UI<CanvasGroup>(t), UI<RectTransform>(t));
        tools.panel.sizeDelta = new Vector2(100, 200);
        (tools.toolNameText, tools.newToolMarker) = (UI<TextMeshProUGUI>(t), UI<RectTransform>(t));
        tools.gameObject.SetActive(true);
        prefabs.gameObject.SetActive(false);
        tools.Initialize();
    }

    UIToolHandler Tile(int i) => tools.pages[i / 10].GetChild(i % 10).GetComponent<UIToolHandler>();
    UIToolHandler SkinTile(int tool, int skin) => tools.toolSkinHandlers.Find(h => h.toolInfo == tools.allTools[tool] && h.skinIndex == skin);

    [Fact]
    public void InitializeLaysTenAPageAndLoads()
    {
        SaveHandler.manager.data.toolUnlocked = Enumerable.Range(0, 11).Select(i => i == 10).ToArray();
        SaveHandler.manager.data.toolSkinUnlocked = Enumerable.Range(0, 11).Select(i => new[] { i == 3 }).ToArray();
        Tools(11, 1);

        Assert.Equal(new[] { 10, 1 }, tools.pages.Select(p => p.childCount));
        Assert.Equal(new[] { 10, 1 }, tools.skinPages.Take(2).Select(p => p.childCount));
        Assert.Equal("tool10", Tile(10).procedureName.text);
        Assert.Equal(new[] { "tool10" }, tools.allTools.Where(x => x.unlocked).Select(x => x.name));
        Assert.Equal(new[] { "tool3" }, tools.allTools.Where(x => x.toolUpgrades[0].unlocked).Select(x => x.name));
    }

    [Fact]
    public void UnlockToolSavesLoadsBackAndUnlockAll()
    {
        Tools(2, 10);
        SkinTile(1, 9).unlocked = true;
        tools.UnlockTool("tool1");
        Assert.Equal("0,1;01;0000000000|0000000001", PlayerPrefs.GetString("Tools"));
        Assert.Same(tools.allTools[1], tools.GetTool("tool1"));

        UnityEngine.Object.Destroy(SaveHandler.manager.gameObject);
        EngineLoop.Step();
        tools.allTools[1].unlocked = tools.allTools[1].toolUpgrades[9].unlocked = false;
        tools.LoadData();
        Assert.True(tools.allTools[1].unlocked && tools.allTools[1].toolUpgrades[9].unlocked);
        Assert.False(tools.allTools[0].unlocked || tools.allTools[0].toolUpgrades[9].unlocked);

        tools.UnlockAll();
        Assert.Equal("0,1;11;1111111111|1111111111", PlayerPrefs.GetString("Tools"));
    }

    [Fact]
    public void CreateToolHandlerFillsFreeCell()
    {
        Tools(19, 0);
        var extra = Tool("extra", 0);
        extra.info = UI<Animator>(tools.transform);
        extra.info.SetBool("open", true);
        tools.allTools.Add(extra);
        tools.CreateToolHandler(extra);
        Assert.Equal("extra", Tile(19).procedureName.text);
        Tile(19).infoButton.onClick.Invoke();
        Assert.False(extra.info.GetBool("open"));

        tools.CreateToolHandler(Tool("more", 0));
        Assert.Equal(20, tools.pages.Sum(p => p.childCount));
    }

    [Fact]
    public void ShowToolSkinsAndBackToTools()
    {
        Tools(2, 3);
        var old = tools.toolSkinHandlers.ToList();
        tools.ShowToolSkins(Tile(1));
        EngineLoop.Run(0.4f);
        Assert.All(old, h => Assert.True(h == null));
        Assert.Equal(3, tools.toolSkinHandlers.Count(h => h.toolInfo == tools.allTools[1]));
        Assert.Equal("tool1", tools.toolNameText.text);
        Assert.Equal(-100f, tools.panel.position.y, 3);

        tools.pages[0].localPosition = new Vector3(10, 20);
        tools.BackToTools();
        EngineLoop.Run(0.4f);
        Assert.Equal(new Vector3(10, 120), tools.panel.position);
    }

    [Fact]
    public void GetRandomSkinSkipsBanned()
    {
        Tools(1, 3);
        Assert.Equal("tool02", tools.GetRandomSkin(new List<string> { "tool00", "tool01" }).skinName);
        Assert.Null(tools.GetRandomSkin(new List<string> { "tool00", "tool01", "tool02" }));
    }

    [Fact]
    public void UnlockSkinMarksNewOnceAndSaves()
    {
        Tools(2, 10);
        tools.UnlockSkin(tools.allTools[1].toolUpgrades[4]);
        tools.UnlockSkin(tools.allTools[1].toolUpgrades[5]);
        tools.UnlockSkin("tool02", false);
        Assert.True(SkinTile(1, 4).unlocked && SkinTile(0, 2).unlocked);
        Assert.Equal("0,1;00;0010000000|0000110000", PlayerPrefs.GetString("Tools"));
        Assert.Equal(new[] { "tool1" }, SkinSelection.newSkins);

        tools.newToolMarker.gameObject.SetActive(false);
        tools.CheckNewSkins();
        Assert.True(tools.newToolMarker.gameObject.activeSelf);
    }

    [Fact]
    public void SelectSkinFromSkinClickOrName()
    {
        Tools(2, 3);
        tools.SelectSkin(tools.allTools[1].toolUpgrades[2]);
        Assert.Equal(2, tools.allTools[1].currentTool);
        SkinTile(0, 1).OnPointerClick(new PointerEventData(null));
        Assert.Equal(1, tools.allTools[0].currentTool);
        tools.SelectSkin("tool1");
        Assert.Equal(0, tools.allTools[1].currentTool);
    }

    [Fact]
    public void ShowSlidesInHideOutToPlaying()
    {
        Tools(1, 1);
        tools.gameObject.SetActive(false);
        tools.toolsGroup.transform.position = new Vector3(500, 0);
        Time.timeScale = 0;
        tools.Show();
        EngineLoop.Run(0.4f);
        Assert.True(tools.gameObject.activeSelf);
        Assert.Equal(0f, tools.toolsGroup.transform.position.x, 3);

        tools.Hide();
        EngineLoop.Run(0.4f);
        Assert.Equal(4000f, tools.toolsGroup.transform.position.x, 3);
        Assert.True(ui.gameModule.gameObject.activeSelf);
        Time.timeScale = 1;
    }

    GM Day(int day, int daysLeft = 0)
    {
        PlayerPrefs.SetInt("Day", day);
        var gm = Scene.Add<GM>("gm");
        gm.metric.daysLeft = daysLeft;
        gm.gameObject.SetActive(true);
        return gm;
    }

    [Fact]
    public void TilesFillRefreshAndHide()
    {
        Day(1, 4);
        var upgrades = Scene.Add<UpgradeSystem>();
        Tools(2, 3);
        Assert.Same(tools.allTools[0].toolUpgrades[0].icon, Tile(0).procedureImage.sprite);
        Assert.True(Tile(0).procedureLocked.enabled);
        Assert.Same(tools.allTools[0].toolUpgrades[2].icon, SkinTile(0, 2).procedureImage.sprite);
        upgrades.startingTool = upgrades.challengeTool = tools.allTools[1];
        upgrades.gameObject.SetActive(true);
        var (other, tile) = (Tile(0), Tile(1));
        (other.markerIcon, tile.markerIcon) = (UI<Image>(other.transform), UI<Image>(tile.transform));
        tile.markerIcon.gameObject.SetActive(false);
        tools.allTools[1].unlocked = true;
        tools.allTools[1].currentTool = -1;
        other.RefreshUI();
        tile.RefreshUI();
        Assert.False(other.markerIcon.gameObject.activeSelf);
        Assert.True(tile.markerIcon.gameObject.activeSelf);
        Assert.False(tile.procedureLocked.enabled || tile.selectIcon.gameObject.activeSelf);
        Assert.Equal("DAY 4", tile.unlockDayText.text);
        tile.Hide();
        Assert.Equal(0f, tile.canvas.alpha);
        tile.Show();
        Assert.Equal(1f, tile.canvas.alpha);
    }

    [Fact]
    public void ShowDayFlashesOnALockedTile()
    {
        Tools(1, 1);
        var tile = Tile(0);
        tile.ShowDay();
        EngineLoop.Run(0.3f);
        Assert.False(tile.procedureImage.gameObject.activeSelf);
        Assert.Equal(1f, tile.unlockDayGroup.alpha, 3);
        EngineLoop.Run(1.3f);
        Assert.True(tile.procedureImage.gameObject.activeSelf);
        Assert.Equal(0f, tile.unlockDayGroup.alpha, 3);

        tile.procedureLocked.gameObject.SetActive(false);
        tile.ShowDay();
        Assert.False(tile.unlockDayGroup.gameObject.activeSelf);
    }

    [Fact]
    public void OpenProcedureWaitsForTheUnlockDay()
    {
        var gm = Day(2);
        Tools(1, 1);
        var go = Scene.Inactive("growth");
        var arcade = go.AddComponent<ArcadeUIHandler>();
        var construction = go.AddComponent<UIConstructionMode>();
        go.AddComponent<GrowthPanel>();
        var panelTile = HandlerPrefab(go.transform);
        panelTile.toolInfo = tools.allTools[0];
        go.SetActive(true);
        tools.allTools[0].unlockDay = 3;

        Tile(0).OpenProcedure();
        Assert.Null(arcade.selectedTool);
        PlayerPrefs.SetInt("Day", 3);
        gm.metric.daysLeft = 7;
        Tile(0).OpenProcedure();
        Assert.Same(tools.allTools[0], arcade.selectedTool);
        Assert.Same(tools.allTools[0], construction.selectedTool);
        Assert.Equal("DAY 7", panelTile.unlockDayText.text);
    }

    [Fact]
    public void ToolUnlockSkinSavesOnceAndCallsBack()
    {
        var tool = Tool("Saw", 3);
        int calls = 0;
        tool.onSkinUnlock = () => calls++;
        Assert.Null(tool.GetActualInfo());
        tool.UnlockSkin(2);
        tool.UnlockSkin("Saw1");
        tool.UnlockSkin(2);
        tool.UnlockSkin(5);
        tool.UnlockSkin("none");
        Assert.Equal(2, calls);
        Assert.Same(tool.toolUpgrades[1], tool.GetActualInfo());
        Assert.Equal("Saw,", PlayerPrefs.GetString("UnlockedTools"));
        tool.SelectTool(2);
        Assert.Same(tool.toolUpgrades[2], tool.GetActualInfo());
    }

    [Fact]
    public void DaySettingsPickTheRangeOfTheDay()
    {
        var settings = ScriptableObject.CreateInstance<DaySettings>();
        settings.daysBalanceTable = new List<DaySettings.DifficultySettings>
        {
            new DaySettings.DifficultySettings { stages = new Vector2Int(1, 3) },
            new DaySettings.DifficultySettings { stages = new Vector2Int(4, 10) },
        };
        Assert.Same(settings.daysBalanceTable[1], settings.GetActualSettings(5));
        Assert.Null(settings.GetActualSettings(11));

        var game = Scene.Add<HyperCasual.Runner.Game>();
        game.settings = settings;
        game.gameObject.SetActive(true);
        Assert.Same(settings.daysBalanceTable[0], DaySettings.GetSettings().GetActualSettings());
        PlayerPrefs.SetInt("Day", 4);
        Assert.Same(settings.daysBalanceTable[1], DaySettings.GetSettings().GetActualSettings());
    }
}
