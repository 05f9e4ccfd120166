using UnityEngine;

public class SaveManager
{
    public static readonly SaveManager Instance = new SaveManager();

    public void SaveBool(string key, bool value)
    {
        SaveInt(key, value ? 1 : 0);
    }

    public void SaveInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    // Keys are collected for whichever chest is active, so every chest reads the same count.
    public ActiveChest AskActiveChest(string id)
    {
        return new ActiveChest { keys = PlayerPrefs.GetInt(DurationIds.Keys.ToString()) };
    }

    [System.Serializable]
    public class ActiveChest
    {
        public int keys;
    }
}
