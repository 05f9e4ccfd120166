using HyperCasual.Runner;

public static class Inventory
{
    // The same coins the rest of the game credits through Game.data.
    public static int Coins
    {
        get => Game.data.coins;
        set => Game.data.coins = value;
    }
}
