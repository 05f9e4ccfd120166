using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The wear the head puts on; HeadAnimator matches its copy to current by id.
/// </summary>
public class WearManager : MonoBehaviour
{
    public class Item
    {
        public string id;
        public GameObject asset;
        public List<UIToolObject> toolObjects = new List<UIToolObject>();
    }

    public static WearManager instance;

    [System.NonSerialized]
    public Item current;

    private void Awake()
    {
        instance = this;
    }
}
