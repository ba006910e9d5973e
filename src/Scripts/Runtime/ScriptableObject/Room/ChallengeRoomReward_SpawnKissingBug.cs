/*
 * Spawns the configured number of kissing bugs, each at a random point within the spawn radius of
 * the current room's spawn point closest to its center.
 */
using CalveDex.Managers;
using UnityEngine.Serialization;
using NoxCodex;
using UnityEngine;

[CreateAssetMenu(fileName = "New Challenge Room Spawn Kissing Bug Reward", menuName = "Challenge Room/Reward/Spawn Kissing Bug")]
public class ChallengeRoomReward_SpawnKissingBug : ChallengeRoomReward
{
    [SerializeField, Min(1), Tooltip("Determines how many kissing bugs should be spawned")]
    private int _kissingBugSpawnCount = 1;

    [SerializeField, Min(0), Tooltip("Determines the spawn radius of the rewards")]
    private float _kissingBugSpawnRadius = 0.5f;


    public override void ApplyReward()
    {
        Vector3 spawnPoint = LevelManager.Services.CurrentRoom.SpawnPointClosestToCenter.position;

        for (int i = 0; i < _kissingBugSpawnCount; i++)
        {
            // insideUnitCircle picks a point in the unit disc, so radius 0.5 keeps each bug within
            // 0.5 units of the spawn point in the XY plane, with z unchanged.
            Vector3 spawnPosition = spawnPoint + (Vector3)(Random.insideUnitCircle * _kissingBugSpawnRadius);
            CollectiblesManager.Services.SpawnKissingBug(spawnPosition);
        }
    }
}
