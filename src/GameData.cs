/*
 * Holds the player list, which starts empty, and an apple count, shared through instance, which
 * Awake sets.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameData : MonoBehaviour
{
    public static GameData instance;

    public List<BasePlayer> players = new List<BasePlayer>();
    public int apples;

    void Awake()
    {
        instance = this;
    }
}
