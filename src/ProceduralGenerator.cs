/*
 * Stores settings for laying out tiles and walls: a Tile list pairing each prefab with an offset,
 * spacing, distance values, and lists for generated tiles and walls. Its Unity callbacks and
 * generation methods have empty bodies, so nothing is generated or drawn here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProceduralGenerator : MonoBehaviour
{
    public float space;

    public List<ProceduralGenerator.Tile> tiles;

    public GameObject wall;

    public GameObject best;

    public float finalDistance;

    public int lastTileIndex;

    public float totalDistance;

    public List<GameObject> generatedTiles;

    public List<GameObject> generatedWalls;

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void Generate()
    {
    }

    private void GenerateBest()
    {
    }

    private void OnDrawGizmos()
    {
    }

    [Serializable]
    public class Tile
    {
        public GameObject prefab;

        public float offset;
    }
}
