using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script is a room modifier that spawns traps called Poison Pits that will make the player lose HP.
/// </summary>
[CreateAssetMenu(fileName = "New Challenge Room Poison Pit Modifier", menuName = "Challenge Room/Modifier/Poison Pit")]
public class ChallengeRoomModifier_PoisonPit : ChallengeRoomModifier
{
    [SerializeField]
    private GameObject _poisonPitPrefab;

    [SerializeField]
    [Min(0f)]
    private float _minSpawnDistance = 0.5f;

    [SerializeField]
    [Min(1f)]
    private float _spawnCount;

    [SerializeField]
    [Min(0f)]
    private float _spawnOffset = 0.5f;

    [SerializeField]
    [Min(1f)]
    private float _maxTries = 100f;

    [SerializeField]
    [HideInInspector]
    private List<GameObject> _spawnedList;

    public override void ApplyModifier()
    {
        // A fresh list per Apply, so distance checks only see pits from this application.
        _spawnedList = new List<GameObject>();
        RoomSegments room = CalveDex.Managers.LevelManager.Services.CurrentRoom;

        // _spawnCount is a float, so the loop runs ceiling(count) times. For example, 2.5 gives 3
        // pits.
        for (int i = 0; i < _spawnCount; i++)
        {
            Vector3 spawnPos = Vector3.zero;

            // After _maxTries misses, the last sampled point is used anyway, so pits can still end
            // up closer than _minSpawnDistance.
            for (int j = 0; j < _maxTries; j++)
            {
                // The int Random.Range excludes its maximum, so the index stays within
                // SpawnPoints.
                int randomIndex = Random.Range(0, room.SpawnPoints.Count);
                spawnPos = room.SpawnPoints[randomIndex].position;

                if (IsDistancedAwayFromOtherPoisonPits(spawnPos))
                {
                    break;
                }
            }

            // Jitter is added after the distance check, so the final spacing can shrink by up to
            // twice _spawnOffset.
            spawnPos += (Vector3)Random.insideUnitCircle * _spawnOffset;
            _spawnedList.Add(Instantiate(_poisonPitPrefab, spawnPos, Quaternion.identity));
        }
    }

    public override void UnapplyModifier()
    {
        for (int i = _spawnedList.Count - 1; i >= 0; i--)
        {
            Destroy(_spawnedList[i]);
        }
        _spawnedList.Clear();
        _spawnedList = null;
    }

    /// <summary>
    /// Checks whether the designated position is far away from all other Poison Pits.
    /// </summary>
    /// <param name="posToCheck">The position to check.</param>
    /// <returns>Whether the designated position is far away from all other Poison Pits.</returns>
    private bool IsDistancedAwayFromOtherPoisonPits(Vector2 posToCheck)
    {
        foreach (GameObject poisonPit in _spawnedList)
        {
            // Distance is measured in XY only; z is ignored.
            float distance = ((Vector2)poisonPit.transform.position - posToCheck).magnitude;
            if (distance < _minSpawnDistance)
            {
                return false;
            }
        }

        return true;

    }
}
