/*
 * Spawns a group's prefab at each stored point once the object tagged Player comes within that
 * group's load distance, and ExecuteAlways makes this run in edit mode as well. Each frame, Update
 * checks every point of every group and marks a point done before spawning it, so each point fires
 * only once. Respawn clears every done flag, so the next Update spawns again at any point near the
 * player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteAlways]
public class DynamicObjectsEditor : MonoBehaviour
{
    public int EditGroup = -1;

    [Serializable]
    public class DynamicObjectGroup
    {
        public List<DynamicPoint> dynamicPoints;

        public GameObject prefab;

        public Color pointColor;

        public float dynamicLoadDistance;
    }

    [Serializable]
    public class DynamicPoint
    {
        public Vector3 point;

        public bool done;
    }

    public List<DynamicObjectGroup> groups;

    private void Update()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player == null)
        {
            return;
        }
        for (int i = 0; i < this.groups.Count; i++)
        {
            for (int j = 0; j < this.groups[i].dynamicPoints.Count; j++)
            {
                // The distance test is strictly less than, so with dynamicLoadDistance 10 a point
                // exactly 10 units away waits until the player is closer.
                if (Vector3.Distance(player.transform.position, this.groups[i].dynamicPoints[j].point) < this.groups[i].dynamicLoadDistance && !this.groups[i].dynamicPoints[j].done)
                {
                    this.groups[i].dynamicPoints[j].done = true;
                    this.DynamicSpawn(this.groups[i], this.groups[i].dynamicPoints[j]);
                }
            }
        }
    }

    public void Respawn()
    {
        for (int i = 0; i < this.groups.Count; i++)
        {
            for (int j = 0; j < this.groups[i].dynamicPoints.Count; j++)
            {
                this.groups[i].dynamicPoints[j].done = false;
            }
        }
    }

    public void DynamicSpawn(DynamicObjectGroup group, DynamicPoint point)
    {
        // Spawned objects live under the editor, where LevelManager clears them on a restart.
        Instantiate(group.prefab, point.point, Quaternion.identity, this.transform);
    }
}
