/*
 * Formats an int with thousands separators; the invariant culture keeps commas on any locale, so
 * -1200 becomes "-1,200".
 */
using System.Globalization;

public static class CommaSperatedExtension
{
    /// <summary>
    /// 1200 gives "1,200".
    /// </summary>
    public static string CommaSperated(this int value)
    {
        return value.ToString("N0", CultureInfo.InvariantCulture);
    }
}
