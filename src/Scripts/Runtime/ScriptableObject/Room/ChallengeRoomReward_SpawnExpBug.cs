/*
 * Spawns the configured number of EXP bugs at random points within a radius of the current room's
 * spawn point closest to its center. Each bug gets a value drawn from the min-max range.
 */
using CalveDex.Managers;
using UnityEngine.Serialization;
using NoxCodex;
using UnityEngine;

[CreateAssetMenu(fileName = "New Challenge Room Spawn EXP Bug Reward", menuName = "Challenge Room/Reward/Spawn EXP Bug")]
public class ChallengeRoomReward_SpawnExpBug : ChallengeRoomReward
{
    [SerializeField, Min(1), Tooltip("Determines how many EXP bugs should be spawned")]
    private int _expBugSpawnCount = 1;

    [SerializeField, Min(0), Tooltip("Determines the spawn radius of the rewards")]
    private float _expBugSpawnRadius = 0.5f;

    [SerializeField, Min(0), Tooltip("Determines the minimum exp value of the exp bug")]
    private int _expBugMinValue = 50;

    [SerializeField, Min(0), Tooltip("Determines the maximum exp value of the exp bug")]
    private int _expBugMaxValue = 50;

    public override void ApplyReward()
    {
        Vector3 spawnPoint = LevelManager.Services.CurrentRoom.SpawnPointClosestToCenter.position;

        for (int i = 0; i < _expBugSpawnCount; i++)
        {
            Vector3 spawnPosition = spawnPoint + (Vector3)(Random.insideUnitCircle * _expBugSpawnRadius);
            // The integer Random.Range excludes its upper bound, so the +1 lets the max be drawn;
            // with both at 50, every bug is worth 50.
            int expValue = Random.Range(_expBugMinValue, _expBugMaxValue + 1);
            CollectiblesManager.Services.SpawnExpBug(expValue, spawnPosition, true);
        }
    }
}
