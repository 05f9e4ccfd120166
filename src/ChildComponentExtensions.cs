using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ChildComponentExtensions
{
    /// <summary>
    /// This transform and its children, inactive ones included, that carry a T; each once.
    /// </summary>
    public static IEnumerable<Transform> GetChildrenWithComponent<T>(this Transform parent) where T : Component
    {
        return parent.GetComponentsInChildren<T>(true).Select(x => x.transform).Distinct();
    }

    /// <summary>
    /// The first T on this transform or its children, inactive ones included.
    /// </summary>
    public static T GetComponentWithComponent<T>(this Transform parent) where T : Component
    {
        return parent.GetComponentInChildren<T>(true);
    }
}
