/*
 * Lets a prefab be cloned as prefab.Instantiate(parent); with no parent the clone goes to the
 * scene root.
 */
using UnityEngine;

public static class InstantiateExtension
{
    public static GameObject Instantiate(this GameObject prefab, Transform parent = null)
    {
        return Object.Instantiate(prefab, parent);
    }
}
