using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CalveDex.Services.Game
{
    /// <summary>
    /// The game's service locator: every <c>X.Services</c> singleton asks it for the one live X of the loaded scenes
    /// (DontDestroyOnLoad ones included).
    /// </summary>
    public static partial class Services
    {
        private const string DontDestroyOnLoadSceneName = "DontDestroyOnLoad";

        /// <summary>Services whose data must outlive the scene they were found in (see Services.PersistentServices.cs).</summary>
        private static readonly HashSet<Type> PersistentServices = new HashSet<Type>();

        private static readonly Dictionary<Type, MonoBehaviour> _services = new Dictionary<Type, MonoBehaviour>();

        static Services()
        {
            AddPersistentServices(PersistentServices);
        }

        public static bool IsReleaseBuild => !UnityEngine.Debug.isDebugBuild;

        /// <summary>
        /// The live service of type T, or null when no loaded scene holds one. A service destroyed with its scene is
        /// looked up again.
        /// </summary>
        public static T Get<T>() where T : MonoBehaviour
        {
            if (_services.TryGetValue(typeof(T), out MonoBehaviour registered) && registered != null)
            {
                return (T)registered;
            }

            T service = Find<T>();
            if (service == null)
            {
                _services.Remove(typeof(T));
                return null;
            }

            if (PersistentServices.Contains(typeof(T)))
            {
                KeepAcrossSceneLoads(service);
            }

            _services[typeof(T)] = service;
            return service;
        }

        static partial void AddPersistentServices(HashSet<Type> persistentServices);

        private static T Find<T>() where T : MonoBehaviour
        {
            T[] candidates = Object.FindObjectsOfType<T>(true);
            T found = null;

            foreach (T candidate in candidates)
            {
                if (candidate.gameObject.scene.name == DontDestroyOnLoadSceneName)
                {
                    return candidate;
                }

                if (found == null || (!found.isActiveAndEnabled && candidate.isActiveAndEnabled))
                {
                    found = candidate;
                }
            }

            return found;
        }

        private static void KeepAcrossSceneLoads(MonoBehaviour service)
        {
            if (service.gameObject.scene.name == DontDestroyOnLoadSceneName)
            {
                return;
            }

            // Only root objects survive a scene load.
            if (service.transform.parent != null)
            {
                service.transform.SetParent(null, true);
            }

            Object.DontDestroyOnLoad(service.gameObject);
        }
    }
}
