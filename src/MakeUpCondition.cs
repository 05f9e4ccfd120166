/*
 * Holds the makeup completion flag and the brow's transform, line, renderer and material, shared
 * through Singleton, which Awake sets.
 */
using UnityEngine;

public class MakeUpCondition : MonoBehaviour
{
    public static MakeUpCondition Singleton;
    public bool isComplete;
    public Transform brow;
    public GameObject browLine;
    public Renderer browRend;
    public Material browTooner;

    private void Awake()
    {
        Singleton = this;
    }
}
