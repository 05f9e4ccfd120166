using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lottery sphere's trigger: balls inside it are the active ones.
/// </summary>
public class LotteryCollider : MonoBehaviour
{
    public List<GameObject> activeBalls = new List<GameObject>();
    public GameObject spawnableBall;
    public Transform spawnParent;

    void OnTriggerEnter(Collider other)
    {
        if (!activeBalls.Contains(other.gameObject)) activeBalls.Add(other.gameObject);
    }

    void OnTriggerExit(Collider other)
    {
        activeBalls.Remove(other.gameObject);
    }
}
