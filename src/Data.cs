/*
 * Stores a string under a PlayerPrefs key and writes the prefs to disk at once.
 */
using UnityEngine;

public static class Data
{
    public static void SaveKey(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }
}
