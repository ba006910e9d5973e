/*
 * Lets an object report its own destruction: when the object is destroyed, OnDestroy removes it
 * from the tracking set of the spawner that Initialize handed it.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class GameObjectSpawnedBehaviour : MonoBehaviour
{

   private GameObjectSpawner _gameObjectSpawner;

   public void Initialize(GameObjectSpawner gameObjectSpawner)
   {
      _gameObjectSpawner = gameObjectSpawner;
   }

   private void OnDestroy()
   {
      _gameObjectSpawner.RemoveSpawnedGameObject(this);
   }
}
