// Stand-in for Unity's UnityEngine.SceneManagement: the scenes loaded besides the program's own (none unless a loader adds one).
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData data;

        public string name { get { return data?.name; } }

        /// <summary>
        /// A Scene whose name matched nothing gives an empty array here, unlike Unity, which throws
        /// ArgumentException for a scene that is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            return data == null ? new GameObject[0] : data.roots.FindAll(g => g != null).ToArray();
        }
    }

    internal class SceneData
    {
        public string name;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public static class SceneManager
    {
        static readonly List<SceneData> scenes = new List<SceneData>();
        static bool hooked;

        public static Scene GetSceneByName(string name)
        {
            return new Scene { data = scenes.Find(s => s.name == name) };
        }

        // Host-facing: used by the stand-ins that load and unload scenes.
        internal static Scene AddScene(string name)
        {
            if (!hooked)
            {
                hooked = true;
                EngineLoop.Resetting += scenes.Clear;
            }
            var data = new SceneData { name = name };
            scenes.Add(data);
            return new Scene { data = data };
        }

        internal static void RemoveScene(Scene scene)
        {
            if (scene.data == null) return;
            foreach (var root in scene.data.roots)
                if (root != null) Object.Destroy(root);
            scenes.Remove(scene.data);
        }
    }
}
