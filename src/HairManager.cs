using UnityEngine;

/// <summary>
/// The hair the head puts on; an id of "none" means no hair.
/// </summary>
public class HairManager : MonoBehaviour
{
    public static HairManager instance;

    [System.NonSerialized]
    public WearManager.Item current;

    private void Awake()
    {
        instance = this;
    }
}
