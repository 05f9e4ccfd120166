/*
 * Shares the map's UI, character and target positions through instance, which Awake sets.
 * TargetCharacter turns the main camera to face the character without moving it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapController : MonoBehaviour
{
    public static MapController instance;
    public MapUI mapUI;
    public Transform character;
    public List<Vector3> targetMapPositions;

    private void Awake()
    {
        instance = this;
    }

    public void TargetCharacter()
    {
        Camera.main.transform.LookAt(character);
    }
}
