using System.Globalization;

public static class Helpers
{
    /// <summary>
    /// Shortens large amounts: 950 gives "950", 1500 gives "1.5K" and 2300000 gives "2.3M".
    /// </summary>
    public static string FormatMoney(int money)
    {
        if (money >= 1000000)
            return (money / 100000 / 10f).ToString("0.#", CultureInfo.InvariantCulture) + "M";
        if (money >= 1000)
            return (money / 100 / 10f).ToString("0.#", CultureInfo.InvariantCulture) + "K";
        return money.ToString();
    }
}
