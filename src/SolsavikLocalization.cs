using System.Globalization;

public static class SolsavikLocalization
{
    // Thousands grouped: 12500 gives "12,500".
    public static string numText(int number)
    {
        return number.ToString("N0", CultureInfo.InvariantCulture);
    }
}
