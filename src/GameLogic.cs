using UnityEngine;

public class GameLogic : MonoBehaviour
{
    public static GameLogic Instance;

    public int chestRubyPrice;

    // Days count from 1, as in Settings.GetActualSettings.
    public int CurrentLevelIndex => PlayerPrefs.GetInt("Day", 1) - 1;

    void Awake()
    {
        Instance = this;
    }
}
