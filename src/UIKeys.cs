/*
 * A keys screen derived from UIScreen. It holds icons for unlocked keys, a key sprite and prefab,
 * a sound object, and counts of collected and temporal keys.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIKeys : UIScreen
{
    public List<Image> unlockedKeysIcons;
    public Sprite keySprite;
    public GameObject keyPrefab;
    public GameObject addKeySfx;
    /// <summary>
    /// This field is private and not serialized, so it starts at zero until code sets it.
    /// </summary>
    private int collectedKeys;
    public int temporalKeys;

    private void Start()
    {
    }

    public bool RequestKey(int level)
    {
        return false;
    }

    public void UpdateKeys(bool sfx = false)
    {
    }

    public GameObject SpawnKey(Transform spawnPoint)
    {
        return null;
    }

    public override void Show()
    {
    }

    public void AcceptTemporalKey()
    {
    }

    public void FlyKey(Vector3 worldKeyPoint)
    {
    }
}
