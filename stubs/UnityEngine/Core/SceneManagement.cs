// Stand-in for the Unity engine's SceneManagement (UnityEngine.SceneManagement): records the scene asked for; only the loaded scene is valid.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(int index, string name) { buildIndex = index; this.name = name; }
        public int buildIndex { get; }
        public string name { get; }
    }

    public static class SceneManager
    {
        // Stand-in only: scene names by build index (a missing one is "Scene<index>").
        public static string[] scenesInBuild = new string[0];
        static Scene active = Named(0);
        // Stand-in only: the last scene LoadScene was asked for (null before any).
        public static string LastLoadedScene { get; private set; }

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => active;
        // As in Unity, a scene not loaded is invalid: no name, build index -1.
        public static Scene GetSceneByBuildIndex(int buildIndex) => buildIndex == active.buildIndex ? active : new Scene(-1, null);

        public static void LoadScene(int sceneBuildIndex) => Load(Named(sceneBuildIndex));
        public static void LoadScene(string sceneName) => Load(new Scene(System.Array.IndexOf(scenesInBuild, sceneName), sceneName));

        static Scene Named(int i) => new Scene(i, i >= 0 && i < scenesInBuild.Length ? scenesInBuild[i] : "Scene" + i);

        static void Load(Scene scene)
        {
            Scene old = active;
            active = scene;
            LastLoadedScene = scene.name;
            Time.levelLoadAt = Time.now;
            Debug.Log("SceneManager.LoadScene: " + scene.name);
            activeSceneChanged?.Invoke(old, scene);
        }

        internal static void ResetState()
        {
            scenesInBuild = new string[0];
            active = Named(0);
            LastLoadedScene = null;
            activeSceneChanged = null;
        }
    }
}
