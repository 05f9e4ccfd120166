/*
 * Stores an int in PlayerPrefs, flushes it to disk at once, and logs it.
 */
using UnityEngine;

public static class PlayerData
{
    public static void ApplyNewValue(string key, int value, string description)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
        Debug.Log(description + ": " + key + " = " + value);
    }
}
