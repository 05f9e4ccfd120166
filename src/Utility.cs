public static class Utility
{
    /// <summary>
    /// Short form ("1.5K") or the full amount with commas ("1,500").
    /// </summary>
    public static string ToCurrencyString(int value, bool shortened)
    {
        return shortened ? Helpers.FormatMoney(value) : value.CommaSperated();
    }
}
