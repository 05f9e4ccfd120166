/*
 * Holds the head's dirtiness level and completion flag, shared through Singleton, which Awake
 * sets.
 */
using UnityEngine;

public class HeadCondition : MonoBehaviour
{
    public static HeadCondition Singleton;
    public int dirtenessLevel;
    public bool isComplete;

    private void Awake()
    {
        Singleton = this;
    }
}
