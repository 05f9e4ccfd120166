/*
 * Portrait means the screen is taller than it is wide, so a square screen counts as landscape.
 */
using UnityEngine;

public static class Device
{
    public static bool IsPortrait => Screen.height > Screen.width;
}
