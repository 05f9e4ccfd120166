/*
 * Shared colours; ClearWhite has white RGB and zero alpha, so it is invisible.
 */
using UnityEngine;

public static class UIColours
{
    public static readonly Color ClearWhite = new Color(1, 1, 1, 0);
}
