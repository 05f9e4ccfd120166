/// <summary>
/// Formats integers for display by calling the int extension CommaSperated.
/// </summary>
public static class SolsavikLocalization
{
    // Thousands grouped: 12500 gives "12,500".
    public static string numText(int number)
    {
        return number.CommaSperated();
    }
}
