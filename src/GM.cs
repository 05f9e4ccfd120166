using UnityEngine;

public class GM : MonoBehaviour
{
    [System.Serializable]
    public class Metric
    {
        public int daysLeft;

        // The day the player is on, as the day settings read it.
        public int currentDay => PlayerPrefs.GetInt("Day", 1);
    }

    public static GM Current;

    public Metric metric;

    void Awake()
    {
        Current = this;
    }
}
