/*
 * Serializable start values: white colour, zero velocity and a size multiplier of one.
 */
using UnityEngine;

[System.Serializable]
public class InitData
{
    public Color InitialColor = Color.white;
    public Vector3 InitialVelocity;
    public float SizeMultiplier = 1f;
}
