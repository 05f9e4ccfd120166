using UnityEngine;

public class MissionManager
{
    public static readonly MissionManager Instance = new MissionManager();

    // Counts one more step for the missions of type T.
    public void Check<T>()
    {
        var key = "Mission_" + typeof(T).Name;
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + 1);
        PlayerPrefs.Save();
    }
}
