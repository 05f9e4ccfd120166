public static class Inventory
{
    public static int Coins
    {
        get => DataManager.instance.money;
        set => DataManager.instance.money = value;
    }
}
