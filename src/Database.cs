/*
 * Holds the operator skin objects in a list, reached through instance, which Awake sets.
 */
using System.Collections.Generic;
using UnityEngine;

public class Database : MonoBehaviour
{
    public static Database instance;

    public List<GameObject> operatorSkins;

    private void Awake()
    {
        instance = this;
    }
}
