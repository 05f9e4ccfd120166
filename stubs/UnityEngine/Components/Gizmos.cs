// Stand-in for the Unity engine's Gizmos and GraphicsBuffer (UnityEngine): editor drawing does nothing; GraphicsBuffer only exists as a name.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    // src only imports its static members (using static UnityEngine.GraphicsBuffer).
    public sealed class GraphicsBuffer
    {
        GraphicsBuffer() { }
    }
}
