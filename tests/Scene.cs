using UnityEngine;
using Xunit;

// The engine stand-in is static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds objects the way a scene load does: inactive, components added and set, then activated.
static class Scene
{
    public static GameObject Inactive(string name = "object", Transform parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static T Add<T>(string name = "object") where T : Component
    {
        return Inactive(name).AddComponent<T>();
    }

    public static void RunUntil(System.Func<bool> done, float maxSeconds = 10f)
    {
        for (float t = 0; t < maxSeconds && !done(); t += 1f / 60f) EngineLoop.Step();
    }
}
