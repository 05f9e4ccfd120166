/// <summary>
/// One shared Instance answers isVip through AccountManager.IsPurchased("vip") and opens the VIP
/// popup via UIEvents. It also holds a banner version.
/// </summary>
public class VipManager
{
    [System.Serializable]
    public class VipBanner
    {
        public int version;
    }

    public static VipManager Instance { get; } = new VipManager();

    public VipBanner vipBanner = new VipBanner();

    // VIP is a store subscription.
    public bool isVip => AccountManager.IsPurchased("vip");

    public void PopupVip()
    {
        UIEvents.SendPopup(GEM.POPUP_VIP_UI, true);
    }
}
