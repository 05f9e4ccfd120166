/*
 * A shared light grey, 0.9 in each channel and fully opaque.
 */
using UnityEngine;

public static class ColourUtils
{
    public static readonly Color backgroundHighlight = new Color(0.9f, 0.9f, 0.9f, 1f);
}
