/// <summary>
/// Static Price and PlayerSkin fields shared by every caller, with no instance needed.
/// </summary>
public static class Skins
{
    public static int Price;
    public static Skin PlayerSkin;
}
