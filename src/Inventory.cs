/// <summary>
/// Setting Coins from 100 to 150 calls AddMoney with 50, so the save and the UI refresh happen as
/// they do for AddMoney.
/// </summary>
public static class Inventory
{
    public static int Coins
    {
        get => DataManager.instance.money;
        set => DataManager.instance.AddMoney(value - DataManager.instance.money, false);
    }
}
