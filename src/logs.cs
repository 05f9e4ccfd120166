using UnityEngine;

/// <summary>
/// The player's progress as saved: the level reached.
/// </summary>
public class logs : MonoBehaviour
{
    public static logs instance;

    public int level => PlayerPrefs.GetInt("levelNumber");

    private void Awake()
    {
        instance = this;
    }
}
