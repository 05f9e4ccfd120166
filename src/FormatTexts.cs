public static class FormatTexts
{
    // The whole number with thousands separators, e.g. 1,250.
    public static string FormatExact(int value)
    {
        return value.CommaSperated();
    }
}
