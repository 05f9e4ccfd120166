using System.Collections.Generic;
using UnityEngine;

public static class PlayerRecord
{
    public static List<bool> shopLoaded { get; set; }
    public static List<string> unlockedItems = new List<string>();

    // The skin picked in the first shop category, as UIShop.SaveData stores it.
    public static string SelectedSkin => PlayerPrefs.GetString("Category_0", "");

    // Rubies are the gems the DataManager keeps.
    public static int Rubies => DataManager.instance.ruby;

    public static void ChangeRubies(int amount, string reason)
    {
        DataManager.instance.AddMoney(amount, true);
    }
}
