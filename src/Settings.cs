/// <summary>
/// Game-wide static settings: game speed starting at 1 and haptics on by default.
/// </summary>
public static class Settings
{
    public static float gameSpeed = 1f;
    public static bool withHaptic = true;
}
