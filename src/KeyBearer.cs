using UnityEngine;

/// <summary>
/// A key spawned on the canvas, with the spot it took.
/// </summary>
public class KeyBearer : KeyTarget
{
    public Transform spawnPoint;
}
