using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    public static LevelManager instance;
    public static int level;
    public static float levelProgress;
    public static int currentKillOnRun;

    public bool levelWin;
    // Percent of the run done when the level ended.
    public float levelEndProgress;
    public int currentFeverPoints = 40;

    public PlayerController playerController;
    public Follow playerFollow;
    public Follow dogFollow;
    public Transform pigTransform;
    public DogController dog;
    public TransferTarget levelComplete;

    // One root per level; the one at level is played.
    public List<GameObject> levels;
    public List<GameObject> targets;
    // Spots the level fills (each gets a child) before it is won.
    public List<Transform> spots;

    public event Action OnLevelStart;

    // Makeup adds one of its own to hear the level start; the scene's manager stays the instance.
    private void Awake()
    {
        if (instance == null) instance = this;
    }

    private void Start()
    {
        StartLevel();
    }

    public void StartLevel()
    {
        currentKillOnRun = 0;
        levelEndProgress = 0;
        OnLevelStart?.Invoke();
    }

    // The coins picked up or left on the run are removed.
    public void KillAllCoins()
    {
        foreach (Interactable coin in FindObjectsOfType<Interactable>())
        {
            if (coin.myType == Interactable.InteractableType.Coin)
            {
                Destroy(coin.gameObject);
            }
        }
    }

    // What the dynamic spawners put on the run goes, and their points can spawn again.
    public void DisableTrapsAndCoins()
    {
        foreach (DynamicObjectsEditor spawner in FindObjectsOfType<DynamicObjectsEditor>())
        {
            foreach (Transform spawned in spawner.transform)
            {
                spawned.gameObject.SetActive(false);
                Destroy(spawned.gameObject);
            }
            spawner.Respawn();
        }
    }

    public void DisableCurrentLevel()
    {
        foreach (GameObject levelRoot in levels)
        {
            levelRoot.SetActive(false);
        }
    }

    public void EnableCurrentLevel()
    {
        levels[Mathf.Max(level, 0) % levels.Count].SetActive(true);
    }

    public void ChangeTarget(int target)
    {
        for (int i = 0; i < targets.Count; i++)
        {
            targets[i].SetActive(i == target);
        }
    }

    public void CheckAllSpotsFilled()
    {
        if (spots.TrueForAll(spot => spot.childCount > 0))
        {
            levelWin = true;
        }
    }
}
