/*
 * Spawns random prefabs and tracks each live instance so they can all be destroyed at once. Each
 * instance gets a GameObjectSpawnedBehaviour that points back here. When the instance is destroyed
 * by any means, that component's OnDestroy removes it from the set, so the set holds only live
 * objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectSpawner : MonoBehaviour
{

   [SerializeField]
   [Header("Asset Dependencies")]
   private GameObject[] _prefabs;

   [Header("Local Dependencies - Optional")]
   [SerializeField]
   private Transform _parentTransform;

   private readonly HashSet<GameObjectSpawnedBehaviour> _allGameObjectsSpawned = new HashSet<GameObjectSpawnedBehaviour>();

   public void SpawnGameObject()
   {
      SpawnGameObject(transform.position, Quaternion.identity);
   }

   public void SpawnGameObject(Vector3 position, Quaternion rotation)
   {
      // The int overload of Random.Range excludes its maximum, so any index from 0 to Length - 1
      // can be picked. A null parent leaves the instance at the scene root.
      GameObject instance = Instantiate(_prefabs[Random.Range(0, _prefabs.Length)], position, rotation, _parentTransform);

      GameObjectSpawnedBehaviour spawnedBehaviour = GetOrAddSpawnedBehaviour(instance);
      spawnedBehaviour.Initialize(this);

      _allGameObjectsSpawned.Add(spawnedBehaviour);
   }

   private GameObjectSpawnedBehaviour GetOrAddSpawnedBehaviour(GameObject gameObjectSpawned)
   {
      if (!gameObjectSpawned.TryGetComponent(out GameObjectSpawnedBehaviour gameObjectSpawnedBehaviour))
         return gameObjectSpawned.AddComponent<GameObjectSpawnedBehaviour>();

      return gameObjectSpawnedBehaviour;
   }

   public void DestroyAllSpawnedGameObjects()
   {
      foreach (GameObjectSpawnedBehaviour gameObjectSpawned in _allGameObjectsSpawned)
      {
         if (gameObjectSpawned != null)
            Destroy(gameObjectSpawned.gameObject);
      }

      _allGameObjectsSpawned.Clear();
   }

   public void RemoveSpawnedGameObject(GameObjectSpawnedBehaviour gameObjectSpawnedBehaviour)
   {
      _allGameObjectsSpawned.Remove(gameObjectSpawnedBehaviour);
   }


}
