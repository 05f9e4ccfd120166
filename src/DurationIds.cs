/// <summary>
/// These are the ids for EventManager.AddNewDuration; each name is also its PlayerPrefs key.
/// </summary>
public enum DurationIds
{
    Keys
}
