/*
 * Spawns one rolling fireball in the current room after a delay. Start records the room, waits
 * _startDelayDuration, and spawns only if LevelManager still reports that same room. The fireball
 * starts at the room centre, at the player's depth, moving at a random angle. Destroying this
 * manager tells a live fireball to destroy itself.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;

[DisallowMultipleComponent]
public class HazardRoom_RollingFireballManager : MonoBehaviour
{
  [SerializeField, Header("Asset Dependencies")] private HazardRoom_RollingFireball _rollingProjectilePrefab;

  [SerializeField, Header("Settings")] private float _startDelayDuration = 1f;
  [SerializeField] private float _startProjectileSpeed = 1f;
  [Range(-90f, 90f), SerializeField] private float _startVelocityAngleMin = 10f;
  [Range(-90f, 90f), SerializeField] private float _startVelocityAngleMax = 10f;

  private HazardRoom_RollingFireball _rollingProjectile;

  private IEnumerator Start()
  {
    RoomSegments currentRoom = LevelManager.Services.CurrentRoom;

    yield return new WaitForSeconds(_startDelayDuration);

    // Spawn the projectile only after the fireball has completed its explosion animation
    // This also handles it when the room is already cleared and we do not want to spawn anything.
    if (LevelManager.Services.CurrentRoom == currentRoom)
    {
      InstantiateProjectile(currentRoom);
    }
  }

  private void InstantiateProjectile(RoomSegments currentRoom)
  {
    Bounds roomBounds = currentRoom.GetRoomBounds();

    // The angle is picked between min and max degrees and converted to radians. Example: 10
    // degrees gives the direction (0.985, 0.174). Since the range is limited to -90 to 90, the
    // cosine is never negative, so the start is never leftward.
    float angle = Random.Range(_startVelocityAngleMin, _startVelocityAngleMax) * Mathf.Deg2Rad;
    Vector2 startDirection = new(Mathf.Cos(angle), Mathf.Sin(angle));

    Vector3 spawnPos = roomBounds.center;
    spawnPos.z = CharacterController.Services.CenterTransform.position.z;

    _rollingProjectile = Instantiate(_rollingProjectilePrefab, spawnPos, Quaternion.identity);
    // startDirection is a unit vector, so the initial speed equals _startProjectileSpeed.
    _rollingProjectile.Initialize(currentRoom, startDirection * _startProjectileSpeed);
  }

  private void OnDestroy()
  {
    // Unity's null check on objects also treats an already destroyed fireball as null, so
    // DestroySelf only reaches one that still exists.
    if (_rollingProjectile != null)
    {
      _rollingProjectile.DestroySelf();
    }
  }
}
