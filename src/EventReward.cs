/*
 * A serializable pairing of an event type string with its rewards; the list starts empty, never
 * null.
 */
using System.Collections.Generic;

[System.Serializable]
public class EventReward
{
    public string eventType;
    public List<Reward> rewards = new List<Reward>();
}
