// Stand-in for UnityEngine.SceneManagement: scenes are built by the host's registered builders (what a .unity file would hold);
// loading a scene destroys the old scene's objects (but DontDestroyOnLoad ones) at the end of the frame and runs the new scene's builder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }

    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; }
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData m_Data;

        internal Scene(SceneData data) { m_Data = data; }

        public string name => m_Data?.Name ?? "";
        public string path => m_Data?.Path ?? "";
        public int buildIndex => m_Data?.BuildIndex ?? -1;
        public bool isLoaded => m_Data != null && m_Data.IsLoaded;
        public bool IsValid() => m_Data != null;
        public int rootCount => m_Data?.Roots.Count ?? 0;
        public int handle => m_Data?.GetHashCode() ?? 0;
        public GameObject[] GetRootGameObjects() => m_Data?.Roots.Where(g => !g.m_Destroyed).ToArray() ?? Array.Empty<GameObject>();
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }

        public static bool operator ==(Scene a, Scene b) => ReferenceEquals(a.m_Data, b.m_Data);
        public static bool operator !=(Scene a, Scene b) => !(a == b);
        public bool Equals(Scene other) => this == other;
        public override bool Equals(object obj) => obj is Scene s && this == s;
        public override int GetHashCode() => m_Data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        sealed class Entry
        {
            public int Index;
            public string Name;
            public Action Build;
        }

        sealed class Pending
        {
            public Entry Entry;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
        }

        static readonly List<Entry> s_Entries = new List<Entry>();
        static readonly List<Pending> s_Pending = new List<Pending>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount => Runtime.s_Loaded.Count;
        public static int sceneCountInBuildSettings => s_Entries.Count;

        /// <summary>The host registers what each scene of the build holds.</summary>
        internal static void Register(int buildIndex, string name, Action build)
        {
            s_Entries.RemoveAll(e => e.Index == buildIndex || e.Name == name);
            s_Entries.Add(new Entry { Index = buildIndex, Name = name, Build = build });
        }

        internal static void ResetPending() => s_Pending.Clear();

        static Entry Lookup(string sceneName)
        {
            string n = System.IO.Path.GetFileNameWithoutExtension(sceneName ?? "");
            return s_Entries.FirstOrDefault(e => e.Name == sceneName || e.Name == n);
        }

        static Entry Lookup(int index) => s_Entries.FirstOrDefault(e => e.Index == index);

        public static Scene GetActiveScene() => new Scene(Runtime.ActiveScene);

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_Data == null || !scene.isLoaded) return false;
            var old = Runtime.s_ActiveScene;
            Runtime.s_ActiveScene = scene.m_Data;
            activeSceneChanged?.Invoke(new Scene(old), scene);
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene(Runtime.s_Loaded[index]);
        public static Scene GetSceneByName(string name) => new Scene(Runtime.s_Loaded.FirstOrDefault(s => s.Name == name));
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(Runtime.s_Loaded.FirstOrDefault(s => s.BuildIndex == buildIndex));

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Queue(Lookup(sceneBuildIndex), mode, sceneBuildIndex.ToString());
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(Lookup(sceneName), mode, sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Queue(Lookup(sceneBuildIndex), mode, sceneBuildIndex.ToString());
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(Lookup(sceneName), mode, sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => Queue(Lookup(sceneName), parameters.loadSceneMode, sceneName);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        /// <summary>
        /// The unload happens at once, sceneUnloaded is raised before this returns, and the
        /// returned operation is already complete, even for an invalid scene; Unity unloads over
        /// later frames and returns null for an invalid scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            if (scene.m_Data != null)
            {
                Runtime.UnloadScene(scene.m_Data);
                sceneUnloaded?.Invoke(scene);
            }
            op.Complete();
            return op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // A child object or an invalid scene is silently ignored in this stub, while Unity
            // throws an ArgumentException for both.
            if (go.transform.parent != null || scene.m_Data == null) return;
            Runtime.RemoveRoot(go);
            Runtime.SetSceneRecursive(go, scene.m_Data, false);
            scene.m_Data.Roots.Add(go);
        }

        static AsyncOperation Queue(Entry entry, LoadSceneMode mode, string asked)
        {
            var op = new AsyncOperation();
            // A scene that was never registered logs the error and returns an operation that never
            // completes; Unity's LoadSceneAsync returns null in this case.
            if (entry == null)
            {
                Debug.LogError($"Scene '{asked}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return op;
            }
            s_Pending.Add(new Pending { Entry = entry, Mode = mode, Operation = op });
            return op;
        }

        /// <summary>Runs at the end of a frame: performs the scene loads asked for during it.</summary>
        internal static void ProcessPendingLoads()
        {
            while (s_Pending.Count > 0)
            {
                var p = s_Pending[0];
                s_Pending.RemoveAt(0);
                Load(p.Entry, p.Mode);
                p.Operation.Complete();
            }
        }

        static void Load(Entry entry, LoadSceneMode mode)
        {
            var old = Runtime.s_ActiveScene;
            // The path is always built as Assets/Scenes/<name>.unity in this stub, while Unity
            // reports the scene asset's real project path, whichever folder that file is in.
            var scene = new SceneData(entry.Name, entry.Index, $"Assets/Scenes/{entry.Name}.unity");
            List<GameObject> carried = null;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in Runtime.s_Loaded.ToList())
                {
                    if (s.BuildIndex == -1 && s.Name == "")
                    {
                        // objects made before the first scene (RuntimeInitializeOnLoadMethod) belong to the first scene
                        carried = s.Roots.Where(g => !g.m_Destroyed).ToList();
                        s.Roots.Clear();
                        Runtime.s_Loaded.Remove(s);
                        continue;
                    }
                    Runtime.UnloadScene(s);
                    sceneUnloaded?.Invoke(new Scene(s));
                }
            }
            Runtime.s_Loaded.Add(scene);
            // An additively loaded scene also becomes the active scene here, though
            // activeSceneChanged is raised only for Single loads; in Unity an additive load leaves
            // the active scene as it was.
            Runtime.s_ActiveScene = scene;
            if (carried != null)
                foreach (var g in carried) { g.m_Scene = scene; Runtime.SetSceneRecursive(g, scene, false); scene.Roots.Add(g); }
            Time.OnLevelLoaded();
            Runtime.BeginBuild();
            try { entry.Build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Runtime.EndBuild(); }
            if (mode == LoadSceneMode.Single && old != scene) activeSceneChanged?.Invoke(new Scene(old), new Scene(scene));
            sceneLoaded?.Invoke(new Scene(scene), mode);
        }
    }
}
