/*
 * Holds the foot's completion and waxing flags and two callus densities, shared through Singleton,
 * which Awake sets.
 */
using UnityEngine;

public class FootCondition : MonoBehaviour
{
    public static FootCondition Singleton;
    public bool isComplete;
    public bool isWaxed;
    public float callusDensityFirst;
    public float callusDensitySecond;

    private void Awake()
    {
        Singleton = this;
    }
}
