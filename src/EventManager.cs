/*
 * Keeps running totals in PlayerPrefs. AddNewDuration adds the amount to the int stored under the
 * id's name, which starts from 0 if absent, and saves at once.
 */
using UnityEngine;

public class EventManager
{
    public static readonly EventManager Instance = new EventManager();

    public void AddNewDuration(DurationIds id, int amount)
    {
        PlayerPrefs.SetInt(id.ToString(), PlayerPrefs.GetInt(id.ToString()) + amount);
        PlayerPrefs.Save();
    }
}
