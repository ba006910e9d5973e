// Stand-in for the Unity player's core loop: scenes and their root objects, the script lifecycle (Awake, OnEnable, Start, Update,
// FixedUpdate, LateUpdate, OnDisable, OnDestroy), deferred Destroy, DontDestroyOnLoad and the frame loop that drives every other system.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal readonly string Name;
        internal readonly int BuildIndex;
        internal readonly string Path;
        internal readonly List<GameObject> Roots = new List<GameObject>();
        internal bool IsLoaded = true;

        internal SceneData(string name, int buildIndex, string path)
        {
            Name = name;
            BuildIndex = buildIndex;
            Path = path;
        }
    }

    internal static class Runtime
    {
        internal static SceneData s_ActiveScene;
        internal static readonly List<SceneData> s_Loaded = new List<SceneData>();
        internal static SceneData s_DontDestroy = new SceneData("DontDestroyOnLoad", -1, "");
        static int s_BuildDepth;
        static readonly List<Component> s_Deferred = new List<Component>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static bool s_BehavioursDirty;
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<(Object obj, double time)> s_DestroyQueue = new List<(Object, double)>();
        static long s_Serial;
        static readonly Dictionary<Type, int> s_Order = new Dictionary<Type, int>();
        internal static bool s_QuitRequested;

        /// <summary>Systems of the stand-in (physics, tweens, animators…) that run at points of the frame.</summary>
        internal static readonly List<Action> s_FixedSystems = new List<Action>();
        internal static readonly List<Action> s_UpdateSystems = new List<Action>();
        internal static readonly List<Action> s_LateSystems = new List<Action>();
        internal static readonly List<Action> s_BeginFrameSystems = new List<Action>();
        internal static readonly List<Action> s_EndFrameSystems = new List<Action>();
        internal static readonly List<Action> s_ResetHandlers = new List<Action>();

        internal static SceneData ActiveScene
        {
            get
            {
                if (s_ActiveScene == null)
                {
                    s_ActiveScene = new SceneData("", -1, "");
                    s_Loaded.Add(s_ActiveScene);
                }
                return s_ActiveScene;
            }
        }

        internal static void Reset()
        {
            foreach (var scene in s_Loaded.Concat(new[] { s_DontDestroy }).ToList()) DestroyAll(scene);
            s_Loaded.Clear();
            s_ActiveScene = null;
            s_DontDestroy = new SceneData("DontDestroyOnLoad", -1, "");
            s_Deferred.Clear();
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            s_DestroyQueue.Clear();
            s_BuildDepth = 0;
            s_QuitRequested = false;
            Coroutines.Reset();
            Invokes.Reset();
            Time.Reset();
            Input.Reset();
            foreach (var r in s_ResetHandlers) r();
        }

        // ---------------- building (deferred Awake) ----------------

        /// <summary>While building a scene or a clone, components are added without their lifecycle; it runs when the build ends.</summary>
        internal static void BeginBuild() => s_BuildDepth++;

        internal static void EndBuild()
        {
            if (--s_BuildDepth > 0) return;
            var list = s_Deferred.OrderBy(c => c is MonoBehaviour mb ? mb.m_Order : 0).ToList();
            s_Deferred.Clear();
            foreach (var c in list)
                if (!c.m_Destroyed && c.m_GameObject != null && !c.m_GameObject.m_Destroyed && !c.m_GameObject.m_IsPrefab) Refresh(c);
        }

        internal static bool IsBuilding => s_BuildDepth > 0;

        // ---------------- scene membership ----------------

        internal static void RegisterNewRoot(GameObject go)
        {
            go.m_Scene = ActiveScene;
            ActiveScene.Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            go.m_Scene?.Roots.Remove(go);
        }

        internal static void AddRoot(GameObject go)
        {
            if (go.m_IsPrefab) return;
            if (go.m_Scene == null) go.m_Scene = ActiveScene;
            if (!go.m_Scene.Roots.Contains(go)) go.m_Scene.Roots.Add(go);
        }

        internal static int RootIndex(GameObject go) => go.m_Scene?.Roots.IndexOf(go) ?? 0;

        internal static void SetSceneRecursive(GameObject go, SceneData scene, bool prefab)
        {
            go.m_Scene = scene;
            go.m_IsPrefab = prefab;
            foreach (var c in go.transform.m_Children) SetSceneRecursive(c.m_GameObject, scene, prefab);
        }

        internal static void MakePrefab(GameObject go)
        {
            RemoveRoot(go);
            SetSceneRecursive(go, null, true);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (root.m_IsPrefab || root.m_Scene == s_DontDestroy) return;
            RemoveRoot(root);
            SetSceneRecursive(root, s_DontDestroy, false);
            s_DontDestroy.Roots.Add(root);
        }

        internal static IEnumerable<SceneData> LiveScenes()
        {
            foreach (var s in s_Loaded.ToList()) yield return s;
            yield return s_DontDestroy;
        }

        internal static IEnumerable<GameObject> AllRoots() => LiveScenes().SelectMany(s => s.Roots.ToList()).Where(g => !g.m_Destroyed);

        internal static IEnumerable<GameObject> Descendants(GameObject go, bool includeInactive)
        {
            if (go.m_Destroyed) yield break;
            if (!includeInactive && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (var child in go.transform.m_Children.ToList())
                foreach (var d in Descendants(child.m_GameObject, includeInactive)) yield return d;
        }

        internal static IEnumerable<GameObject> AllGameObjects(bool includeInactive) => AllRoots().SelectMany(r => Descendants(r, includeInactive));

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(GameObject).IsAssignableFrom(type)) return AllGameObjects(includeInactive);
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return StandIn.Assets.LoadedOfType(type);
            return AllGameObjects(includeInactive).SelectMany(g => g.m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)));
        }

        // ---------------- lifecycle ----------------

        static int ExecutionOrder(Type t)
        {
            if (s_Order.TryGetValue(t, out int o)) return o;
            // Only this attribute sets the order here. Unity also takes the order from the
            // project's Script Execution Order settings.
            var a = t.GetCustomAttribute<DefaultExecutionOrder>(true);
            return s_Order[t] = a?.order ?? 0;
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.m_Serial = ++s_Serial;
                mb.m_Order = ExecutionOrder(mb.GetType());
            }
            if (c.m_GameObject.m_IsPrefab) return;
            if (s_BuildDepth > 0) { s_Deferred.Add(c); return; }
            Refresh(c);
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (b.m_GameObject == null || b.m_GameObject.m_IsPrefab || b.m_Destroyed) return;
            if (s_BuildDepth > 0 && s_Deferred.Contains(b)) return;
            Refresh(b);
        }

        internal static void OnActivationChanged(GameObject go, bool nowActive)
        {
            if (go.m_IsPrefab) return;
            foreach (var g in SubtreeForActivation(go, nowActive).ToList())
            {
                foreach (var c in g.m_Components.ToList())
                {
                    if (c.m_Destroyed) continue;
                    if (s_BuildDepth > 0 && s_Deferred.Contains(c)) continue;
                    Refresh(c);
                    if (!nowActive && c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
        }

        static IEnumerable<GameObject> SubtreeForActivation(GameObject go, bool nowActive)
        {
            yield return go;
            foreach (var child in go.transform.m_Children.ToList())
            {
                if (nowActive && !child.m_GameObject.m_ActiveSelf) continue;
                foreach (var g in SubtreeForActivation(child.m_GameObject, nowActive)) yield return g;
            }
        }

        /// <summary>
        /// The body is empty, so reparenting sends no message. Unity calls OnTransformParentChanged
        /// on the moved object's scripts.
        /// </summary>
        internal static void OnParentChanged(Transform t) { }

        static bool ShouldBeLive(Component c)
        {
            if (c.m_Destroyed || c.m_GameObject == null || c.m_GameObject.m_IsPrefab || !c.m_GameObject.activeInHierarchy) return false;
            return !(c is Behaviour b) || b.m_Enabled;
        }

        /// <summary>Brings a component's lifecycle in line with its state: Awake once active, OnEnable/OnDisable as it goes live or not.</summary>
        internal static void Refresh(Component c)
        {
            if (c is MonoBehaviour mb && !mb.m_Awoken)
            {
                if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy || mb.m_GameObject.m_IsPrefab) return;
                mb.m_Awoken = true;
                mb.m_Handlers = Messages.BuildHandlers(mb);
                s_Behaviours.Add(mb);
                s_BehavioursDirty = true;
                Messages.Call(mb, "Awake");
                if (mb.m_Destroyed) return;
            }
            bool live = ShouldBeLive(c);
            if (live == c.m_Live) return;
            c.m_Live = live;
            if (live)
            {
                Messages.Guard(c.StandInEnable);
                if (c is MonoBehaviour m)
                {
                    m.m_OnEnableCalled = true;
                    Messages.Call(m, "OnEnable");
                    if (!m.m_Started && !m.m_StartQueued)
                    {
                        m.m_StartQueued = true;
                        s_PendingStart.Add(m);
                    }
                }
            }
            else
            {
                Messages.Guard(c.StandInDisable);
                if (c is MonoBehaviour m && m.m_OnEnableCalled)
                {
                    m.m_OnEnableCalled = false;
                    Messages.Call(m, "OnDisable");
                }
            }
        }

        static void FlushStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                var list = s_PendingStart.OrderBy(m => m.m_Order).ThenBy(m => m.m_Serial).ToList();
                s_PendingStart.Clear();
                foreach (var mb in list)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Started || mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    Messages.Call(mb, "Start");
                }
            }
        }

        static List<MonoBehaviour> Sorted()
        {
            if (s_BehavioursDirty)
            {
                s_Behaviours.RemoveAll(m => m.m_Destroyed);
                s_Behaviours.Sort((a, b) => a.m_Order != b.m_Order ? a.m_Order.CompareTo(b.m_Order) : a.m_Serial.CompareTo(b.m_Serial));
                s_BehavioursDirty = false;
            }
            return s_Behaviours.ToList();
        }

        static void RunMessage(Func<Messages.Handlers, Action> pick)
        {
            foreach (var mb in Sorted())
            {
                if (!mb.m_Started || mb.m_Destroyed || !mb.m_Live) continue;
                var a = pick(mb.m_Handlers);
                if (a != null) Messages.Guard(a);
            }
        }

        // ---------------- destroy ----------------

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj.m_DestroyQueued && delay <= 0f && s_DestroyQueue.Any(e => ReferenceEquals(e.obj, obj) && e.time <= Time.timeAsDouble)) return;
            obj.m_DestroyQueued = true;
            s_DestroyQueue.Add((obj, Time.timeAsDouble + Math.Max(0f, delay)));
        }

        static void ProcessDestroyQueue()
        {
            var due = s_DestroyQueue.Where(e => e.time <= Time.timeAsDouble).ToList();
            foreach (var e in due) s_DestroyQueue.Remove(e);
            foreach (var e in due) if (!e.obj.m_Destroyed) DestroyNow(e.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.m_GameObject?.m_Components.Remove(c);
                    break;
                default:
                    if (obj is ScriptableObject so) { Messages.Call(so, "OnDisable"); Messages.Call(so, "OnDestroy"); }
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c.m_Live)
            {
                c.m_Live = false;
                Messages.Guard(c.StandInDisable);
                if (c is MonoBehaviour m && m.m_OnEnableCalled)
                {
                    m.m_OnEnableCalled = false;
                    Messages.Call(m, "OnDisable");
                }
            }
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                Invokes.Cancel(mb, null);
                if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
                s_BehavioursDirty = true;
            }
            c.m_Destroyed = true;
        }

        /// <summary>OnDisable for every live component of the hierarchy (the first half of destroying it).</summary>
        static void DisableHierarchy(GameObject go)
        {
            foreach (var g in Descendants(go, true).ToList())
                foreach (var c in g.m_Components.ToList())
                    if (c.m_Live)
                    {
                        c.m_Live = false;
                        Messages.Guard(c.StandInDisable);
                        if (c is MonoBehaviour m && m.m_OnEnableCalled)
                        {
                            m.m_OnEnableCalled = false;
                            Messages.Call(m, "OnDisable");
                        }
                    }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            DisableHierarchy(go);
            var all = Descendants(go, true).ToList();
            foreach (var g in all)
            {
                foreach (var c in g.m_Components.ToList()) DestroyComponent(c);
                g.m_Destroyed = true;
            }
            var t = go.transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else RemoveRoot(go);
        }

        // ---------------- the frame ----------------

        /// <summary>One frame of the player loop: input, Start, FixedUpdate steps with physics, Update, coroutines, LateUpdate, end of frame, destroys, scene loads.</summary>
        internal static void Frame(float unscaledDelta)
        {
            EnsureSystems();
            Time.BeginFrame(unscaledDelta);
            foreach (var s in s_BeginFrameSystems.ToList()) Messages.Guard(s);
            FlushStarts();
            while (Time.NextFixedStep())
            {
                RunMessage(h => h.FixedUpdate);
                foreach (var s in s_FixedSystems.ToList()) Messages.Guard(s);
                Coroutines.Run(Coroutines.Wait.FixedUpdate);
                Time.EndFixedStep();
                FlushStarts();
            }
            RunMessage(h => h.Update);
            Coroutines.Run(Coroutines.Wait.NextFrame);
            Invokes.Run();
            foreach (var s in s_UpdateSystems.ToList()) Messages.Guard(s);
            RunMessage(h => h.LateUpdate);
            foreach (var s in s_LateSystems.ToList()) Messages.Guard(s);
            Coroutines.Run(Coroutines.Wait.EndOfFrame);
            ProcessDestroyQueue();
            SceneManager.ProcessPendingLoads();
            foreach (var s in s_EndFrameSystems.ToList()) Messages.Guard(s);
            Time.EndFrame();
        }

        static bool s_SystemsReady;

        /// <summary>The stand-in's systems join the frame loop from their static constructors; this runs them once.</summary>
        internal static void EnsureSystems()
        {
            if (s_SystemsReady) return;
            s_SystemsReady = true;
            foreach (var t in SystemTypes)
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
        }

        static IEnumerable<Type> SystemTypes => typeof(Runtime).Assembly.GetTypes().Where(t => t.IsDefined(typeof(StandIn.SystemAttribute), false));

        /// <summary>Every object of the scene gets OnDisable first, then OnDestroy, as Unity does when a scene goes; what those
        /// calls create in the scene goes with it too.</summary>
        static void DestroyAll(SceneData scene)
        {
            foreach (var root in scene.Roots.ToList()) DisableHierarchy(root);
            for (int pass = 0; pass < 4 && scene.Roots.Count > 0; pass++)
                foreach (var root in scene.Roots.ToList()) DestroyNow(root);
        }

        /// <summary>Destroys every object of a scene but those kept by DontDestroyOnLoad.</summary>
        internal static void UnloadScene(SceneData scene)
        {
            DestroyAll(scene);
            scene.IsLoaded = false;
            s_Loaded.Remove(scene);
            s_DestroyQueue.RemoveAll(e => e.obj.m_Destroyed);
        }
    }
}
