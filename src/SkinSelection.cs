using System.Collections.Generic;

public static class SkinSelection
{
    // Names of the tools that have skins not seen yet.
    public static List<string> newSkins = new List<string>();
}
