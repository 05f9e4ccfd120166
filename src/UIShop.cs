/*
 * Runs the skin shop screen. It holds categories of pages of skin items, loads and saves which
 * items are unlocked as text strings, and drives page swiping and the buy and ad buttons with
 * DOTween. It also shows an animated preview of the chosen skin. Selecting goes through
 * SelectItem, which sets the selection, refreshes the buttons and saves. Buying goes through
 * BuySkin, which swaps the preview, unlocks the item's page, reloads the category and refreshes
 * the buttons. Most methods index categories by currentCategory and pages by currentPage, so both
 * must be valid first. VIP players skip most button, swipe and category logic.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

//desc Used to control the store
public class UIShop : MonoBehaviour 
{
    /// <summary>
    /// One tab of the shop. selectedItem is the chosen item's name string, and categoryLoaded is
    /// false while LoadCategory rebuilds unlock state and true once it finishes.
    /// </summary>
    [System.Serializable]
    public class ShopCategory
    {
        /// <summary>
        /// LoadCategory and SelectItem walk exactly six pages, so a category needs at least six.
        /// </summary>
        public ShopPage[] pages;
        /// <summary>
        /// Only the part before the first '.' is compared with ISkin.GetSkinName when choosing a
        /// preview. SaveData stores this string under "Category_&lt;index&gt;".
        /// </summary>
        public string selectedItem;
        public bool categoryLoaded;
    }

    /// <summary>
    /// One swipeable page of a category: its items, its price and its UI page.
    /// </summary>
    [System.Serializable]
    public class ShopPage
    {
        public List<UIShopItem> items;
        /// <summary>
        /// Only price[0] is read. UpdateButtons compares it with the player's rubies and shows it,
        /// and AddRubies subtracts it.
        /// </summary>
        public int[] price;
        /// <summary>
        /// Previews, RandomSlot and BuyInstantCoroutine search pageUI.slots to find which page and
        /// category hold a slot.
        /// </summary>
        [HideInInspector]
        public UIShopPage pageUI;
        public string pageName;
        public Sprite pageFlag;
        public Color pageColor;
        /// <summary>
        /// When false the page counts as bought, and UpdateButtons disables both buttons and hides
        /// the price. BuySkin clears it for the page of each item it buys.
        /// </summary>
        public bool locked;
    }

    public List<ShopCategory> categories;
    /// <summary>
    /// Upper bound for random delays: ChangeSkin waits between half of it and all of it, BuySkin
    /// waits exactly half, and UIShopPage spreads its slot punches over it.
    /// </summary>
    public float pickAnimationMaxDelay;
    public float pickAnimationDuration;
	public AnimationCurve pickAnimationCurve;
    /// <summary>
    /// Each root is searched for ISkin children, and the first root with a skin named like the
    /// selected item supplies the preview to show.
    /// </summary>
    public GameObject[] previews;
    public RectTransform previewHolder;
    public ParticleSystem selectEffect;
    public TextMeshProUGUI lockedText;
    public TextMeshProUGUI priceText;
    public GameObject pagePrefab;
    public List<Toggle> toggles;


    public RectTransform pagesRect;
    public ScrollRect scroll;
    public CanvasGroup buttonGroup;
    public UIPerfectButton buyButton;
    public UIPerfectButton watchADButton;
    public Button exitButton;

    public List<GameObject> enabledTabs;
    public List<GameObject> disabledTabs;

    public Sprite normalSlot, normalSlotHighlight, lockedSlot, lockedSlotHighlight, lockedCrossSprite;
    public Type type;
    public UIShopAudio audio;
    /// <summary>
    /// UIShopPage.PopNextSlots animates only the slots after this index.
    /// </summary>
    public int slotIndexSelected;
    public UIShopSlot selectedSlot;
    public UIPriceBox priceBox;

    /// <summary>
    /// Drag state: 0 idle, 1 while a finger drags (OnFingerDrag moves pages only then), 2 once
    /// SwipePage has started a tween.
    /// </summary>
    private int swipe = 0;
    /// <summary>
    /// Screen x of the pointer when the drag began. Release and drag distances are measured from
    /// it.
    /// </summary>
    private float xTemp = 0;

    /// <summary>
    /// OnFingerRelease keeps this within 0..5.
    /// </summary>
    public int currentPage = 0;
    /// <summary>
    /// Starts at -1, which is not a valid index. LoadShopData sets it to 0, and that must happen
    /// before UpdateButtons, SelectItem or BuySkin run for a non-VIP player.
    /// </summary>
    public int currentCategory = -1;
    /// <summary>
    /// Set to 0 by LoadShopData and to the tapped slot's id by Previews.
    /// </summary>
    public int currentPrice = -1;
    public UIShopItem selectedItemObject;
    /// <summary>
    /// Set while BuyCoroutine waits, so a second call in that time exits at once.
    /// </summary>
    private bool isRunning = false;
    public bool lastBuy = false;
    
    
    /// <summary>
    /// The preview object currently shown. Before another is shown, its tweens are killed and it is
    /// hidden.
    /// </summary>
    private GameObject activePreview;
    /// <summary>
    /// Makes ChangeCategory run even when the index does not change. The offer path in OnEnable
    /// sets it, and ChangeCategory and BuyInstantCoroutine clear it.
    /// </summary>
    private bool categoryChanged;

    void OnEnable() 
    {
        lastBuy = false;
        // The work runs as the popup's callback, which first closes the loading screen it opened.
        UIEvents.SendPopup(GEM.LOADINGSCREEN, true, () => 
        {
            UIEvents.SendPopup(GEM.LOADINGSCREEN, false);
            if (categories == null || categories.Count == 0) 
            {
                Debug.LogError("[UIShop] No shop loaded");
                return;
            }
            if(PlayerRecord.shopLoaded == null)
                PlayerRecord.shopLoaded = new List<bool>();
            // Pads the flags so there is one per category, because LoadCategory indexes them by
            // category. With 3 categories and 1 flag, two false flags are added.
            while (categories.Count > PlayerRecord.shopLoaded.Count)
            {
                PlayerRecord.shopLoaded.Add(false);
            }
            // Only category 0 is loaded here. VIP players get extra entries appended to the owned
            // string first.
            if (!System.String.IsNullOrEmpty(AccountManager.OwnedSkins)) 
            {
                if(VipManager.Instance.isVip){
                    LoadCategory(PlayerRecord.SelectedSkin, AccountManager.OwnedSkins + ", 0,1,2,3,4,5,6", 0);
                }else{
                    LoadCategory(PlayerRecord.SelectedSkin, AccountManager.OwnedSkins, 0);
                }
            } 
            else 
            {
                LoadCategory(PlayerRecord.SelectedSkin, "", 0);
            }
            // For VIP both buttons show as purchased and exit is disabled. Otherwise a button
            // shows as purchased only while its itemId is "-1".
            if(VipManager.Instance.isVip){
                buyButton.purchased = true;
                watchADButton.purchased = true;
                exitButton.interactable = false;
            }else{
                buyButton.purchased = buyButton.itemId == "-1";
                watchADButton.purchased = watchADButton.itemId == "-1";
                exitButton.interactable = true;
            }
            
            // When no buy-button time is stamped and the offer is enabled, the buy button takes
            // the offer's item id and the time is stamped, so this path runs only while the stamp
            // is 0. Behind a second loading screen it then jumps to that button's category and
            // shows its skin at once. categoryChanged is set first so ChangeCategory does not
            // return early on the same index.
            if (AccountManager.BoughtBuyButtonTime == 0)
    		{
                if (TimeLimitedOfferManager.Instance.realBuyButtonEnabled)
                {
					buyButton.itemId = TimeLimitedOfferManager.Instance.GetOffer34().itemId;
			        AccountManager.BoughtBuyButtonTime = TimeLimitedOfferManager.Instance.counter;
                    UpdateButtons();
                    UIEvents.SendPopup(GEM.LOADINGSCREEN, true, () =>
                    {
                        categoryChanged = true;
                        ChangeCategory(buyButton.categoryId);
                        ChangeSkin(true);
                        UIEvents.SendPopup(GEM.LOADINGSCREEN, false);
                    });
                }
                else
                    UpdateButtons();
            }
            else
                UpdateButtons();
        });
    }

    /// <summary>
    /// Rebuilds one category's unlock flags from a comma-separated string of "category.page.item"
    /// entries, with 1-based page and 0-based item. The first time a category loads, as tracked by
    /// PlayerRecord.shopLoaded, every item on the first six pages is locked or unlocked from the
    /// string. Later calls only unlock matching entries. For example, categoryIndex 0 with ",0.2.3"
    /// unlocks pages[1].items[3].
    /// </summary>
    public void LoadCategory(string selectedItem, string unlockedItems, int categoryIndex) 
    {
        categories[categoryIndex].categoryLoaded = false;
        if (!PlayerRecord.shopLoaded[categoryIndex])
        {
            PlayerRecord.shopLoaded[categoryIndex] = true;
            var idxstr = $"{categoryIndex}";
            for (var x = 0; x < 6; x++)
            {
                //if category unlocked then unlock all the pages inside it
                bool isFree = TimeLimitedOfferManager.Instance.offers[0].owned;
                unlockedItems += isFree ? $",{x + (idxstr == "0" ? 0 : 5)}" : "";
                for (var i = 0; i < categories[categoryIndex].pages[x].items.Count; i++) 
                {
                    // "ALL" anywhere unlocks everything. Otherwise the entry must be preceded by a
                    // comma, so an entry at the very start of the string is not matched here,
                    // though the pass below still unlocks it.
                    bool isUnlocked = unlockedItems.Contains("ALL") || unlockedItems.Contains("," + idxstr + "." + (x + 1) + "." + i);
                    categories[categoryIndex].pages[x].items[i].UnlockSkin(isUnlocked);
                }
            }
        }
        //load in changes and variables
        string[] splitSkins = unlockedItems.Split(new char[] {','}, System.StringSplitOptions.RemoveEmptyEntries);
        // Entries are split on ',' and then on '.', and all the parts go into one flat list that
        // the loop below reads in threes. For example, "0.2.3,1.1.0" gives 0,2,3,1,1,0, which
        // reads as (0,2,3) and (1,1,0). An entry with more or fewer than three parts shifts every
        // later triple.
        List<string> modifications = new List<string>();
        for (int x = 0; x < splitSkins.Length; x++)
        {
            string[] modificationSplit = splitSkins[x].Split(new char[] {'.'}, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < modificationSplit.Length; i++) 
            { 
                modifications.Add(modificationSplit[i]);
            }
        }
        // x points at the third part of each triple. Triples for other categories are skipped, and
        // a non-numeric part makes int.Parse throw.
        for (int x = 2; x < modifications.Count; x += 3)
        {
            if (modifications[x - 2] != $"{categoryIndex}") continue;
            categories[categoryIndex].pages[int.Parse(modifications[x - 1]) - 1].items[int.Parse(modifications[x])].UnlockSkin(true);
            if (modifications[0] == "ALL") 
            {
                categories[categoryIndex].pages[int.Parse(modifications[x - 1]) - 1].items[int.Parse(modifications[x])].UnlockSkin(true);
            }
        }
        categories[categoryIndex].selectedItem = selectedItem;
        categories[categoryIndex].categoryLoaded = true;
    }
    
    /// <summary>
    /// Picks the swipe direction with a dead zone of xTemp/30 pixels. A drag started at x=600 gives
    /// 20, so releasing below 580 goes to the next page, releasing above 620 goes back a page, and
    /// anything between snaps back. Pages are clamped to 0..5.
    /// </summary>
    public void OnFingerRelease() 
    {
        if(VipManager.Instance.isVip) return;
        int xIndex = (int)(xTemp / 30);
        if (Input.mousePosition.x + xIndex < xTemp)
        {
            if (currentPage < 5) 
            {
                SwipePage(currentPage + 1);
            }
            else
            {
                SwipePage(5);
            }
        }
        else if (Input.mousePosition.x - xIndex > xTemp) 
        {
            if (currentPage > 0) 
            {
                SwipePage(currentPage - 1);
            }
            else
            {
                SwipePage(0);
            }
        }
        else
        {
            SwipePage(currentPage);
        }
        swipe = 0;
    }

    public void OnFingerStartDrag() 
    {
        swipe = 1;
        xTemp = Input.mousePosition.x;
    }

    /// <summary>
    /// Tweens the page strip and the preview holder together over 0.5 s. Pages sit 1150 units
    /// apart, so page 2 moves the strip to x=-2300, and the holder lands at 2*pageID-3, which is 1
    /// for page 2.
    /// </summary>
    public void SwipePage(int pageID) 
    {
        if (AudioManager.instance) AudioManager.instance.ButtonClickSound();
        swipe = 2;
        currentPage = pageID;
        previewHolder.DOAnchorPosX((pageID * 4) + ((!Device.IsPortrait ? -3 : -3) - (2f * pageID)), 0.5f).SetEase(Ease.OutCirc);
        pagesRect.DOAnchorPosX(-1150f * pageID, 0.5f).SetEase(Ease.OutCirc);
    }

    /// <summary>
    /// While dragging, the pages move twice as far as the pointer. On page 1, moving 50 px right of
    /// xTemp places the strip at -1150+100=-1050.
    /// </summary>
    public void OnFingerDrag() 
    {
        if (swipe == 1) 
        {
            if (xTemp < Input.mousePosition.x) 
            {
                pagesRect.anchoredPosition = new Vector2(-1150f * currentPage - ((xTemp - Input.mousePosition.x) * 2), 0);
            }
            else 
            {
                pagesRect.anchoredPosition = new Vector2(-1150f * currentPage - ((xTemp - Input.mousePosition.x) * 2), 0);
            }
        }
    }

    public void Buy() 
    {
        StartCoroutine(BuyCoroutine());
    }

    /// <summary>
    /// BuySkin runs first. Then the button group ignores input for 4.5 s (0 s when UIState.isOnTab)
    /// before it is restored.
    /// </summary>
    public IEnumerator BuyCoroutine()
    {
        if (isRunning) yield break;
        if (AudioManager.instance) AudioManager.instance.ButtonClickSound();
        BuySkin();
        buttonGroup.blocksRaycasts = false;
        buttonGroup.interactable = false;
        isRunning = true;
        yield return new WaitForSeconds(UIState.isOnTab ? 0 : 4.5f);
        buttonGroup.blocksRaycasts = true;
        buttonGroup.interactable = true;
        isRunning = false;
    }

    /// <summary>
    /// Gathers the still-locked slots of every page in the category and returns one at random, or
    /// null when none are left. Slots whose "page.slot" key (both 1-based, so "2.1" is the first
    /// slot of page 2) appears in bans are skipped.
    /// </summary>
    public UIShopSlot RandomSlot(int category = 0, string[] bans = null)
    {
        List<UIShopSlot> freeSlots = new List<UIShopSlot>();
        for (int i = 0; i < categories[category].pages.Length; i++)
        {
            for (int a = 0; a < categories[category].pages[i].pageUI.slots.Count; a++)
            {
                string allItem = (i + 1) + "." + (a + 1);
                var banned = false;
                for (int b = 0; bans != null && b < bans.Length; b++)
                {
                    if (bans[b] == allItem)
                    {
                        banned = true;
                    }
                }
                if (!banned && !categories[category].pages[i].pageUI.slots[a].item.unlocked && !freeSlots.Contains(categories[category].pages[i].pageUI.slots[a]))
                {
                    freeSlots.Add(categories[category].pages[i].pageUI.slots[a]);
                }
            }
        }
        return freeSlots.Count > 0 ? freeSlots[Random.Range(0, freeSlots.Count)] : null;
    }

    public void BuyInstant(bool select, int category = 0, UIShopSlot customSlot = null, string eventType = "random_ads")
    {
        BuyInstant(select, category, "", eventType);
    }
    /// <summary>
    /// StopAllCoroutines cancels every coroutine running on this component before the new one
    /// starts.
    /// </summary>
    public void BuyInstant(bool select, int category, string itemName, string eventType = "random_ads") 
    {
        StopAllCoroutines();
        StartCoroutine(BuyInstantCoroutine(select, category, itemName, eventType));
    }

    /// <summary>
    /// After 0.35 s of real time behind the loading screen, picks a slot. A non-empty itemName
    /// chooses it as "category.page.item", with 1-based page and the item matched as slot.id+1;
    /// otherwise a random locked slot is drawn. With select the item is only selected. Otherwise
    /// BuySkin runs and the loading screen stays up for 2 s more.
    /// </summary>
    IEnumerator BuyInstantCoroutine(bool select, int category = 0, string itemName = "", string eventType = "random_ads")
    {
        UIEvents.SendPopup(GEM.LOADINGSCREEN, true);
        yield return new WaitForSecondsRealtime(0.35f);
        var cat = 0;
        UIShopSlot slot = null;
        if (AudioManager.instance) AudioManager.instance.ButtonClickSound();
        if (itemName.Equals("") == false) 
        {
            cat = int.Parse(itemName.Split('.')[0]);
            // For "0.3.2" this searches pages[2] of category 0 for the slot whose id is 1.
            slot = categories[cat].pages[int.Parse(itemName.Split('.')[1]) - 1].pageUI.slots.Find(x => x.id + 1 == int.Parse(itemName.Split('.')[2]));
        } 
        else 
        {
            
            slot = RandomSlot(category);
        }
        // The category switches to the one holding the slot only when categoryChanged was set. The
        // flag is cleared either way.
        if(slot != null && categoryChanged)
        {
            ChangeCategory(categories.FindIndex(x => System.Array.Exists(x.pages, p => p.pageUI.slots.Contains(slot))));
        }
        categoryChanged = false;
        if (select) 
        {
            // SelectItem accepts only unlocked items, so a locked slot leaves the selection as it
            // was.
            if (slot != null) SelectItem(slot.item.name);
            UIEvents.SendPopup(GEM.LOADINGSCREEN, false);
        } 
        else 
        {
            BuySkin();
            yield return new WaitForSeconds(2f);
            UIEvents.SendPopup(GEM.LOADINGSCREEN, false);
        }
    }

    /// <summary>
    /// Searches the first six pages of the current category for the first unlocked item with this
    /// name and makes it both selectedItem and selectedItemObject. If nothing matches, the
    /// selection stays, but the buttons still refresh and every category is saved.
    /// </summary>
    public void SelectItem(string item) 
    {
        var found = false;
        if (AudioManager.instance) AudioManager.instance.ButtonClickSound();
        for (var x = 0; x < 6; x++)
        {
            for (var i = 0; i < categories[currentCategory].pages[x].items.Count; i++) 
            {
                if (categories[currentCategory].pages[x].items[i].unlocked == false) continue;
                if (categories[currentCategory].pages[x].items[i].name != item) continue;
                categories[currentCategory].selectedItem = categories[currentCategory].pages[x].items[i].name;
                selectedItemObject = categories[currentCategory].pages[x].items[i];
                found = true;
                break;
            }
            if (found)
            {
                break;
            }
        }
        UpdateButtons();
        SaveData();
    }

    /// <summary>
    /// On a bought page both buttons are disabled, shown as purchased, and the price and lock texts
    /// are hidden. On a locked page each button shows as purchased when its id is "-1" or already
    /// owned. The ad button works only when price[0] is at most the player's rubies: a price of 30
    /// with 25 rubies disables it.
    /// </summary>
    public void UpdateButtons() 
    {
		if (VipManager.Instance.isVip) return;
		if (!categories[currentCategory].pages[currentPage].locked) 
        {
            watchADButton.interactable = false;
            buyButton.interactable = false;
            buyButton.purchased = true;
            watchADButton.purchased = true;
            priceText.gameObject.SetActive(false);
            lockedText.gameObject.SetActive(false);
            return;
        }

        // Same one-time stamping as in OnEnable, applied when the buy button still has no item.
        if (AccountManager.BoughtBuyButtonTime == 0 && buyButton.itemId == "-1")
        {
			buyButton.itemId = TimeLimitedOfferManager.Instance.GetOffer34().itemId;
			AccountManager.BoughtBuyButtonTime = TimeLimitedOfferManager.Instance.counter;
        }

        if (buyButton.itemId == "-1" || AccountManager.IsPurchased(buyButton.itemId))
        {
            buyButton.purchased = true;
        }
        else
        {
            buyButton.purchased = false;
        }

        if (watchADButton.itemId == "-1" || AccountManager.IsPurchased(watchADButton.itemId))
        {
            watchADButton.purchased = true;
        }
        else
        {
            watchADButton.purchased = false;
        }

        if (categories[currentCategory].pages[currentPage].price[0] > PlayerRecord.Rubies) 
        {
            watchADButton.interactable = false;
        }
        else 
        {
            watchADButton.interactable = true;
        }

        // Always true here, since bought pages returned above.
        buyButton.interactable = categories[currentCategory].pages[currentPage].locked;

        priceText.gameObject.SetActive(true);
        lockedText.gameObject.SetActive(true);
        priceText.text = FormatTexts.FormatExact(categories[currentCategory].pages[currentPage].price[0]);
    }

    /// <summary>
    /// Builds the preview swap as a delegate and runs it now when instant, or hands it to Outsource
    /// with a random delay between half of pickAnimationMaxDelay and all of it. The delegate finds
    /// the first preview root with a skin named like the selected item. It hides the old preview,
    /// pops in the new one by scale, starts an endless rotation and plays a particle burst.
    /// </summary>
    public void ChangeSkin(bool instant) 
    {
        UnityEngine.Events.UnityAction del = () => 
        {
            if (AudioManager.instance) AudioManager.instance.ChangeSkinSound();
            var name = categories[currentCategory].selectedItem.Split('.');
            for (var i = 0; i < previews.Length; i++) 
            {
                var handle = previews[i].GetComponentsInChildren<ISkin>(true);
                for (var a = 0; a < handle.Length; a++) 
                {
                    if (handle[a].GetSkinName() != name[0]) continue;
                    if (activePreview != null) 
                    {
                        foreach (var transform in activePreview.GetComponentsInChildren<Transform>(true)) 
                        {
                            // Each rotation tween loops forever, so it must be killed or it keeps
                            // running on the hidden object.
                            transform.DOKill();
                        }
                        activePreview.SetActive(false);
                        activePreview = null;
                    }
                    // The preview is picked by the selected item's index across pages, modulo the
                    // root's skin count. An index of 7 with 5 skins shows the skin at 2.
                    activePreview = previews[i].GetComponentsInChildren<ISkin>(true)[GetGlobalIndexInt() % previews[i].GetComponentsInChildren<ISkin>(true).Length].GetSkinPreview();
                    var particle = Instantiate(selectEffect, previews[i].transform, false);
                    particle.GetComponent<ParticleSystem>().Play();
                    var particleTransform = particle.GetComponent<RectTransform>();
                    particleTransform.anchoredPosition = new Vector2(0, -70);
                    particleTransform.localScale = new Vector3(1, 1, 1);
                    // Each burst is a new instance, so it is destroyed after 2 s.
                    Destroy(particle.gameObject, 2f);
                    activePreview.SetActive(true);
                    activePreview.transform.localScale = Vector3.zero;
                    activePreview.transform.DOScale(1, Random.Range(0.5f, 0.9f)).SetDelay(instant ? 0 : Random.Range(pickAnimationMaxDelay / 2, pickAnimationMaxDelay)).SetEase(Ease.OutBack);
                    activePreview.transform.DOLocalRotate(new Vector3(07.50f, 180, -07.50f), 3f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart);
                    break;
                }
            }
        };
        if (instant) 
        {
            del();
        } 
        else 
        {
            del.Outsource(Random.Range(pickAnimationMaxDelay / 2, pickAnimationMaxDelay));
        }
    }

    public void OnBuy() 
    {
        if (VipManager.Instance.isVip) return;
        UIEvents.Action(GACategory.IAP, GAAction.spend, "skins", 0);
    }

    /// <summary>
    /// Resets category, page and price to 0 and shows every tab in its disabled look. Then it
    /// parses '.'-separated "STATE!category!page!item" entries, with 1-based page and item, where
    /// only "UNLOCK" unlocks. "UNLOCK!0!2!1" unlocks pages[1].items[0]. This reads the format that
    /// ExportShopData writes.
    /// </summary>
    public void LoadShopData(string data) 
    {
        UIEvents.SendPopup(GEM.LOADINGSCREEN, false);
        currentPrice = 0;
        currentCategory = 0;
        currentPage = 0;
        
        toggles[0].isOn = true;
        // The tab lists are indexed by the toggle count, so each needs at least that many entries.
        for (var i = 0; i < toggles.Count; i++) 
        {
            disabledTabs[i].SetActive(true);
            disabledTabs[i].GetComponent<CanvasGroup>().alpha = 1;
            disabledTabs[i].transform.localScale = new Vector3(1, 1, 1);
            enabledTabs[i].SetActive(false);
        }
        
        var splitItems = data.Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries);
        for (var x = 0; x < splitItems.Length; x++) 
        {
            string[] splitInfo = splitItems[x].Split(new char[] { '!' }, System.StringSplitOptions.RemoveEmptyEntries);
            var tempUnlocked = splitInfo[0] == "UNLOCK";
            var category = int.Parse(splitInfo[1]);
            var page = int.Parse(splitInfo[2]);
            var item = int.Parse(splitInfo[3]);
            categories[category].pages[page - 1].items[item - 1].UnlockSkin(tempUnlocked);
        }
        // Only VIP players can scroll freely.
        scroll.horizontal = VipManager.Instance.isVip;
    }

    /// <summary>
    /// Writes every item of the category in page order as "UNLOCK!c!p!i." or "LOCK!c!p!i.", with
    /// 1-based p and i. One page of two items with only the first unlocked gives
    /// "UNLOCK!0!1!1.LOCK!0!1!2.".
    /// </summary>
    public string ExportShopData(int categoryIndex) 
    {
        var result = "";
        for (var x = 0; x < categories[categoryIndex].pages.Length; x++) 
        {
            for (var i = 0; i < categories[categoryIndex].pages[x].items.Count; i++) 
            {
                if (categories[categoryIndex].pages[x].items[i].unlocked) 
                {
                    result += "UNLOCK";
                } 
                else 
                {
                    result += "LOCK";
                }
                result += "!" + categoryIndex + "!" + (x + 1) + "!" + (i + 1) + ".";
            }
        }
        return result;
    }

    /// <summary>
    /// For each category, saves the selected item name and the exported unlock string under
    /// separate keys.
    /// </summary>
    public void SaveData() 
    {
        for (var d = 0; d < categories.Count; d++) 
        {
            string skinData = ExportShopData(d);
            var categoryFileName = "Category_" + d;
            Data.SaveKey(categoryFileName, categories[d].selectedItem);
            Data.SaveKey("SHOP_CATEGORY_" + d, skinData);
        }
    }

    public void WatchAD() 
    { 
        // Removing the handler before adding it keeps exactly one subscription, however often this
        // is called.
        IronSourceManager.Instance.onRewardedVideoFinished -= OnRewardedVideoFinished;
        IronSourceManager.Instance.onRewardedVideoFinished += OnRewardedVideoFinished;
        IronSourceManager.Instance.Invoke("RewardSequencePackage");
    }

    void OnRewardedVideoFinished(string placement, bool rewarded)
    {
        // Events for other placements are ignored, so the handler stays subscribed until its own
        // placement finishes.
        if (placement != "RewardSequencePackage") return;
        IronSourceManager.Instance.onRewardedVideoFinished -= OnRewardedVideoFinished;
        AddRubies(rewarded);
    }
    
    /// <summary>
    /// Runs only when the video was rewarded. It subtracts the current page's price[0] in rubies
    /// and buys the selected skin through BuySkin. Then it reports the purchase count as a segment:
    /// 0 to 3 as themselves, and anything higher as "4+".
    /// </summary>
    public void AddRubies(bool success) 
    { 
        if (!success) return;
        PlayerRecord.ChangeRubies(-categories[currentCategory].pages[currentPage].price[0], "ITEM_4x1");
        Adjust.SendEvent(AdjustEvents.SPEND_VIRTUAL_RUBIES);
        AudioManager.instance.PlaySFX("COIN_LOSE");        
        BuySkin();

        string currentSegment = "";
        if (AccountManager.PurchaseCount == 0)
        {
            currentSegment = "0";
        }
        else if (AccountManager.PurchaseCount == 1)
        {
            currentSegment = "1";
        }
        else if (AccountManager.PurchaseCount == 2)
        {
            currentSegment = "2";
        }
        else if (AccountManager.PurchaseCount == 3)
        {
            currentSegment = "3";
        }
        else
        {
            currentSegment = "4+";
        }
        Adjust.SendEventWithValue(AdjustEvents.OUTGO_AD_SKIN, ("customer_user_segment", currentSegment));
    }

    public void UnlockAll() => StartCoroutine(Unlock());
    /// <summary>
    /// Behind the loading screen, sets PurchaseCount to 5 and unlocks every item on every page of
    /// the current category. It then takes 10 rubies and closes the screen after 2 s of real time.
    /// </summary>
    IEnumerator Unlock() 
    {
        UIEvents.SendPopup(GEM.LOADINGSCREEN, true);
        yield return new WaitForSecondsRealtime(0.35f);
        if (AudioManager.instance) AudioManager.instance.ButtonClickSound();
        IronSourceManager.Instance.Invoke("RewardTenGemsPackage");
        AccountManager.PurchaseCount = 5;
        for (var i = 0; i < categories[currentCategory].pages.Length; i++) 
        {
            for (var a = 0; a < categories[currentCategory].pages[i].items.Count; a++) 
            {
                categories[currentCategory].pages[i].items[a].UnlockSkin(true);
            }
        }
        PlayerRecord.ChangeRubies(-10, "Ten Gems");
        Adjust.SendEvent(AdjustEvents.SPEND_VIRTUAL_RUBIES);
        AudioManager.instance.PlaySFX("COIN_LOSE");        
        yield return new WaitForSecondsRealtime(2);
        UIEvents.SendPopup(GEM.LOADINGSCREEN, false);
    }

    /// <summary>
    /// For non-VIP players it shows the special offer popup when the second offer is unowned and
    /// the counter is within 120 of the stamped buy time. With the counter at 500 and the stamp at
    /// 430, the gap is 70, so the offer shows. It then returns to the home UI and stamps the time
    /// if it is still 0. VIP players get the VIP popup instead. Deactivating the object means
    /// OnEnable runs again on the next open.
    /// </summary>
    public void ExitShop() 
    {
        UIEvents.SendPopup(GEM.LOADINGSCREEN, true);
        if (!VipManager.Instance.isVip)
        {
            if (!TimeLimitedOfferManager.Instance.offers[1].owned && TimeLimitedOfferManager.Instance.counter - AccountManager.BoughtBuyButtonTime < 120)
        {
                UIEvents.SendPopup(GEM.POPUP_SPECIAL_OFFER_UI, true);
                UIEvents.Action(GACategory.IAP, GAAction.offer, "shop_exit", 0);
            }
            else
            {
                ServiceLocator.Instance.GetService<IAudioService>().PlaySFXByName("EXIT_BUTTON_CLICK");
            }

            UIEvents.SendPopup(GEM.HOMEUI_MENU, true);
            UIEvents.SendPopup(GEM.HOMEUI, true);
            UIEvents.SendPopup(GEM.LOADINGSCREEN, false);

            if (AccountManager.BoughtBuyButtonTime == 0)
            {
                AccountManager.BoughtBuyButtonTime = TimeLimitedOfferManager.Instance.counter;
            }
        }
        else
        {
            UIEvents.Action(GACategory.IAP, GAAction.impression, "vip_banner", VipManager.Instance.vipBanner.version);
            VipManager.Instance.PopupVip();
        }

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns early for VIP, or for the same index unless categoryChanged is set. It fades and
    /// shrinks the old enabled tab, brings back its disabled tab, switches to the new category at
    /// page 0 and fades out that category's disabled tab. PopCategory finishes the swap once the
    /// 0.5 s fades end.
    /// </summary>
    public void ChangeCategory(int newIndex) 
    {
        if (VipManager.Instance.isVip) return;
        if (!categoryChanged && newIndex == currentCategory) return;
        categoryChanged = false;
        enabledTabs[currentCategory].GetComponent<CanvasGroup>().DOFade(0, 0.5f);
        enabledTabs[currentCategory].transform.DOScale(0.9f, 0.5f);
        disabledTabs[currentCategory].SetActive(true);
        disabledTabs[currentCategory].GetComponent<CanvasGroup>().DOFade(1, 0.5f);
        disabledTabs[currentCategory].transform.DOScale(1, 0.5f);
        currentCategory = newIndex;
        currentPage = 0;

        disabledTabs[currentCategory].GetComponent<CanvasGroup>().DOFade(0, 0.5f);
        disabledTabs[currentCategory].transform.DOScale(0.9f, 0.5f);
        StartCoroutine(PopCategory());
    }

    /// <summary>
    /// Waits for the fades, swipes to the current page, then swaps in the enabled tab, growing it
    /// from 0.9 scale and 0 alpha.
    /// </summary>
    IEnumerator PopCategory() 
    {
        yield return new WaitForSecondsRealtime(0.5f);
        SwipePage(currentPage);
        disabledTabs[currentCategory].SetActive(false);
        enabledTabs[currentCategory].SetActive(true);
        enabledTabs[currentCategory].GetComponent<CanvasGroup>().alpha = 0;
        enabledTabs[currentCategory].transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        enabledTabs[currentCategory].GetComponent<CanvasGroup>().DOFade(1, 0.5f);
        enabledTabs[currentCategory].transform.DOScale(1, 0.5f);
    }

    /// <summary>
    /// Finds the category and page holding the tapped slot through pageUI.slots and switches
    /// category when it differs. currentPage is set after ChangeCategory, because ChangeCategory
    /// resets it to 0.
    /// </summary>
    public void Previews(UIShopSlot slot) 
    {
        buttonGroup.gameObject.SetActive(VipManager.Instance.isVip == false);
        currentPrice = slot.id;
        var category = categories.FindIndex(x => System.Array.Exists(x.pages, p => p.pageUI.slots.Contains(slot)));
        if (category != currentCategory)
        {
            ChangeCategory(category);
        }

        currentPage = System.Array.FindIndex(categories[category].pages, p => p.pageUI.slots.Contains(slot));
        SwipePage(currentPage);
        UpdateButtons();
    }

    /// <summary>
    /// Index of the selected item counted across all pages up to the one that holds it.
    /// </summary>
    private int GetGlobalIndexInt() 
    { 
        // If selectedItemObject is on no page, page is -1 and the next line throws. For example,
        // items[1] on page 2, after pages of 4 and 3 items, gives 1+4+3=8.
        int page = System.Array.FindIndex(categories[currentCategory].pages, p => p.items.Contains(selectedItemObject));
        int result = categories[currentCategory].pages[page].items.IndexOf(selectedItemObject);
        for (int i = 0; i < page; i++) 
        { 
            result += categories[currentCategory].pages[i].items.Count;
        }
        return result;
    }

    /// <summary>
    /// Works in two passes. The first swaps the preview as ChangeSkin does, but leaves it alone if
    /// it is already shown and always waits half of pickAnimationMaxDelay. The second finds
    /// selectedItemObject, collapses its slot curtain, marks its page bought, unlocks it, reloads
    /// the category with its entry and plays the unlock animation.
    /// </summary>
    void BuySkin() 
    {

        var name = categories[currentCategory].selectedItem.Split('.');
        for (var i = 0; i < previews.Length; i++) 
        {
            var handle = previews[i].GetComponentsInChildren<ISkin>(true);
            for (var a = 0; a < handle.Length; a++) 
            {
                if (handle[a].GetSkinName() != name[0]) continue;
                // Skipping an already active preview avoids restarting its pop-in.
                if (previews[i].GetComponentsInChildren<ISkin>(true)[GetGlobalIndexInt() % previews[i].GetComponentsInChildren<ISkin>(true).Length].GetSkinPreview() == activePreview) continue;
                if (activePreview != null) 
                {
                    foreach (var transform in activePreview.GetComponentsInChildren<Transform>(true)) 
                    {
                        transform.DOKill();
                    }
                    activePreview.SetActive(false);
                }
                activePreview = previews[i].GetComponentsInChildren<ISkin>(true)[GetGlobalIndexInt() % previews[i].GetComponentsInChildren<ISkin>(true).Length].GetSkinPreview();
                activePreview.SetActive(true);
                activePreview.transform.localScale = Vector3.zero;
                activePreview.transform.DOScale(1, Random.Range(0.5f, 0.9f)).SetDelay(pickAnimationMaxDelay / 2).SetEase(Ease.OutBack);
                activePreview.transform.DOLocalRotate(new Vector3(07.50f, 180, -07.50f), 2f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart);
                var particle = Instantiate(selectEffect, previews[i].transform, false);
                particle.GetComponent<ParticleSystem>().Play();
                var particleTransform = particle.GetComponent<RectTransform>();
                particleTransform.anchoredPosition = new Vector2(0, -70);
                particleTransform.localScale = new Vector3(1, 1, 1);
                Destroy(particle.gameObject, 2f);
                break;
            }
        }
        for (var x = 0; x < categories[currentCategory].pages.Length; x++)
        {
            for (var i = 0; i < categories[currentCategory].pages[x].items.Count; i++) 
            {
                if (categories[currentCategory].pages[x].items[i] != selectedItemObject) continue;
                var newItem = categories[currentCategory].pages[x].items[i];
                newItem.usedSlot.curtain.DOKill();
                newItem.usedSlot.curtain.transform.localScale = new Vector3(0, 1, 0);
                // Buying any item marks its whole page as bought, so UpdateButtons then disables
                // both buttons on that page.
                categories[currentCategory].pages[x].locked = false;
                newItem.UnlockSkin(true);
                // Once no page of category 0 is locked, the first offer is flagged owned and
                // saved, reward events are sent and every item in category 0 is unlocked.
                if (System.Array.TrueForAll(categories[0].pages, (page) => page.locked == false) && currentCategory == 0) 
                {
                    TimeLimitedOfferManager.Instance.offers[0].owned = true;
                    AccountManager.SavePremiumPackPurchase();
                    UIEvents.Action(GACategory.REWARD, GAAction.unlocked, "item", 6);
                    Adjust.SendEvent(AdjustEvents.REWARD_UNLOCK_SKINS);
                    for (var page = 0; page < categories[0].pages.Length; page++) 
                    {
                        for (var item = 0; item < categories[0].pages[page].items.Count; item++) 
                        {
                            categories[0].pages[page].items[item].UnlockSkin(true);
                        }
                    }
                }
                // The added entry uses LoadCategory's format, with 1-based page and 0-based item:
                // the third item on page 2 of category 0 adds ",0.2.2".
                LoadCategory(categories[currentCategory].selectedItem, AccountManager.OwnedSkins + "," + currentCategory + "." + (x + 1) + "." + i, currentCategory);
                // Restarts "SkinUnlock_Anim" from its first frame on every Animator named
                // "Skins_Animator" under the Dashboard.
                var animators = FindObjectOfType<Dashboard>().GetComponentsInChildren<Animator>(true);
                AudioManager.instance.PlaySFX("SKIN_UNLOCK");
                for (var a = 0; a < animators.Length; a++) 
                {
                    if (animators[a].gameObject.name != "Skins_Animator") continue;
                    animators[a].Play("SkinUnlock_Anim", -1, 0f);
                }
            }
        }
        UpdateButtons(); 
    }
}
