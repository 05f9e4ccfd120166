using UnityEngine;

/// <summary>
/// A place the view is transferred to; its transform can be pointed elsewhere at run time.
/// </summary>
[System.Serializable]
public class TransferTarget
{
    public Transform transform;
}
