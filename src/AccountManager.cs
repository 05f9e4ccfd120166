using UnityEngine;

public static class AccountManager
{
    /// <summary>
    /// The unlocked items of the saved shop categories ("UNLOCK!c!p!i." records), as
    /// ",category.page.item" entries with the item 0-based.
    /// </summary>
    public static string OwnedSkins
    {
        get
        {
            string owned = "";
            for (int c = 0; PlayerPrefs.HasKey("SHOP_CATEGORY_" + c); c++)
            {
                foreach (string record in PlayerPrefs.GetString("SHOP_CATEGORY_" + c).Split(new char[] { '.' }, System.StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] info = record.Split('!');
                    if (info[0] == "UNLOCK")
                        owned += "," + info[1] + "." + info[2] + "." + (int.Parse(info[3]) - 1);
                }
            }
            return owned;
        }
    }

    public static int BoughtBuyButtonTime
    {
        get => PlayerPrefs.GetInt("BoughtBuyButtonTime", 0);
        set => PlayerPrefs.SetInt("BoughtBuyButtonTime", value);
    }

    public static int PurchaseCount
    {
        get => PlayerPrefs.GetInt("PurchaseCount", 0);
        set => PlayerPrefs.SetInt("PurchaseCount", value);
    }

    public static bool IsPurchased(string itemId)
    {
        return PlayerPrefs.GetInt("Purchased_" + itemId, 0) == 1;
    }

    // The premium pack is offer 0, already marked owned.
    public static void SavePremiumPackPurchase()
    {
        PlayerPrefs.Save();
    }
}
