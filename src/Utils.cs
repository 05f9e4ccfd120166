/*
 * Gives the current UTC time in Unix seconds and UIManager's main canvas.
 */
using System;
using UnityEngine;

public static class Utils
{
    public static long CurrentUnixTime => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    public static Canvas GetMainCanvas()
    {
        return UIManager.instance.mainCanvas;
    }
}
