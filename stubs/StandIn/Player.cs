// The stand-in's own surface for the host and the tests: scene registration, the frame loop, prefabs (objects outside any
// scene that never run their scripts, as prefab assets in Unity) and resetting the engine between tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    /// <summary>Marks a stand-in type whose static constructor joins the frame loop (Runtime.s_UpdateSystems…); it runs before the first frame.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class SystemAttribute : Attribute { }

    public static class Player
    {
        /// <summary>The length of one frame, in unscaled seconds.</summary>
        public static float FrameDelta { get; set; } = 1f / 60f;

        public static bool QuitRequested => Runtime.s_QuitRequested;

        public static void SetPersistentDataPath(string path) => Application.persistentDataPath = path;

        public static void SetDataPath(string path) => Application.dataPath = path;

        public static void RegisterScene(int buildIndex, string name, Action build) => SceneManager.Register(buildIndex, name, build);

        /// <summary>Loads a scene now (outside a frame), as the player loads the first scene.</summary>
        public static void LoadScene(int buildIndex)
        {
            SceneManager.LoadScene(buildIndex);
            SceneManager.ProcessPendingLoads();
        }

        public static void Frame() => Runtime.Frame(FrameDelta);

        /// <summary>The root objects of the loaded scenes, the DontDestroyOnLoad ones last.</summary>
        public static IEnumerable<GameObject> Roots() => Runtime.AllRoots();

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Frame();
        }

        /// <summary>Runs frames until the given unscaled time has passed.</summary>
        public static void Seconds(float seconds)
        {
            double end = Time.realtimeSinceStartupAsDouble + seconds - 1e-6;
            while (Time.realtimeSinceStartupAsDouble < end && !QuitRequested) Frame();
        }

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods of an assembly that have one of the given load types.</summary>
        public static void RunInitializers(Assembly assembly, params RuntimeInitializeLoadType[] loadTypes)
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            var methods = new List<(MethodInfo m, RuntimeInitializeLoadType type)>();
            foreach (var t in assembly.GetTypes())
                foreach (var m in t.GetMethods(flags))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a != null && m.GetParameters().Length == 0) methods.Add((m, a.loadType));
                }
            foreach (var type in loadTypes)
                foreach (var (m, _) in methods.Where(x => x.type == type))
                {
                    try { m.Invoke(null, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
        }

        /// <summary>Everything the stand-in holds goes: scenes, objects, time, input, physics, tweens, loaded assets.</summary>
        public static void Reset()
        {
            Runtime.Reset();
            SceneManager.ResetPending();
            PlayerPrefs.Reset();
        }

        /// <summary>Runs code as a scene file's contents are made: Awake and OnEnable wait until all of it stands.</summary>
        public static void Build(Action build)
        {
            Runtime.BeginBuild();
            try { build(); }
            finally { Runtime.EndBuild(); }
        }
    }

    public static class Prefabs
    {
        /// <summary>A prefab: an object outside every scene whose scripts never run; Instantiate makes live copies.</summary>
        public static GameObject Create(string name, params Type[] components)
        {
            var go = new GameObject(name, components.Contains(typeof(RectTransform)) ? new[] { typeof(RectTransform) } : null);
            Runtime.MakePrefab(go);
            foreach (var t in components)
                if (t != typeof(RectTransform)) go.AddComponent(t);
            return go;
        }

        /// <summary>A child object under a parent (a prefab or a scene object being built).</summary>
        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name, components.Contains(typeof(RectTransform)) ? new[] { typeof(RectTransform) } : null);
            if (parent.m_IsPrefab) Runtime.MakePrefab(go);
            go.transform.SetParent(parent.transform, false);
            foreach (var t in components)
                if (t != typeof(RectTransform)) go.AddComponent(t);
            return go;
        }

        public static bool IsPrefab(GameObject go) => go.m_IsPrefab;
    }
}
