using System.Collections.Generic;
using UnityEngine;

public static class ComponentsUtils
{
    // Each component of to takes the pose of the component of from on the same-named object.
    public static void SyncronizeComponents<T>(List<T> from, List<T> to, bool position, bool rotation) where T : Component
    {
        foreach (T target in to)
        {
            T source = from.Find(x => x.name == target.name);
            if (position) target.transform.position = source.transform.position;
            if (rotation) target.transform.rotation = source.transform.rotation;
        }
    }
}
