using System.Collections.Generic;
using UnityEngine;

namespace PoolingTools
{
    /// <summary>
    /// A pool of copies of one prefab. A copy is free while it is inactive: it is deactivated when returned (or when it
    /// deactivates itself, as collectibles and effects do) and reactivated when handed out; the pool grows when none is free.
    /// </summary>
    public class GameObjectPool
    {
        private const int DefaultInitialSize = 1;
        private const int DefaultGrowSize = 1;

        private readonly List<GameObject> _instances = new List<GameObject>();

        private GameObject _prefab;
        private Transform _parent;
        private bool _useCustomParent;

        private bool IsInitialized => _prefab != null;

        /// <summary>
        /// Puts the pooled copies under the given parent instead of a holder object of their own. Has no effect once the
        /// pool is initialized.
        /// </summary>
        public void UseCustomParent_OnlyUseBeforeInit(Transform parent)
        {
            if (IsInitialized)
            {
                return;
            }

            _parent = parent;
            _useCustomParent = true;
        }

        public void InitializeFromGameObjectPrefab(GameObject prefab, int initialSize = DefaultInitialSize)
        {
            _prefab = prefab;

            if (!_useCustomParent)
            {
                _parent = CreateHolder();
            }

            AddInstances(initialSize);
        }

        /// <summary>
        /// A free copy, activated; when every copy is in use, <paramref name="growSize"/> new ones are added first.
        /// </summary>
        public GameObject Get(int growSize = DefaultGrowSize)
        {
            _instances.RemoveAll(instance => instance == null);

            GameObject free = _instances.Find(instance => !instance.activeSelf);
            if (free == null)
            {
                free = AddInstances(Mathf.Max(1, growSize));
            }

            free.SetActive(true);
            return free;
        }

        public void ReturnToPool(GameObject instance)
        {
            if (!_instances.Contains(instance))
            {
                return;
            }

            instance.SetActive(false);
            instance.transform.SetParent(GetParent(), false);
        }

        public void ReturnAllToPool()
        {
            _instances.RemoveAll(instance => instance == null);

            foreach (GameObject instance in _instances)
            {
                ReturnToPool(instance);
            }
        }

        /// <returns>The first of the added copies.</returns>
        private GameObject AddInstances(int count)
        {
            Transform parent = GetParent();
            GameObject first = null;

            for (int i = 0; i < count; i++)
            {
                GameObject instance = Object.Instantiate(_prefab, parent);
                instance.SetActive(false);
                _instances.Add(instance);

                if (first == null)
                {
                    first = instance;
                }
            }

            return first;
        }

        private Transform GetParent()
        {
            // The holder goes with its scene; the copies made after that live in a new one.
            if (!_useCustomParent && _parent == null)
            {
                _parent = CreateHolder();
            }

            return _parent;
        }

        private Transform CreateHolder()
        {
            return new GameObject($"{_prefab.name} Pool").transform;
        }
    }
}
