/*
 * Spawns the configured number of money bags around the current room's spawn point closest to its
 * center. Each bag is placed at a random point within the spawn radius and gets its own value
 * drawn from the min-max range.
 */
using CalveDex.Managers;
using UnityEngine.Serialization;
using NoxCodex;
using UnityEngine;

[CreateAssetMenu(fileName = "New Challenge Room Spawn Money Bag Reward", menuName = "Challenge Room/Reward/Spawn Money Bag")]
public class ChallengeRoomReward_SpawnMoneyBag : ChallengeRoomReward
{
    [SerializeField, Min(1), Tooltip("Determines how many money bags should be spawned")]
    private int _moneyBagSpawnCount = 1;

    [SerializeField, Min(0), Tooltip("Determines the spawn radius of the rewards")]
    private float _moneyBagSpawnRadius = 0.5f;

    [SerializeField, Min(0), Tooltip("Determines the minimum money value of the money bag")]
    private int _moneyBagMinValue = 85;

    [SerializeField, Min(0), Tooltip("Determines the maximum money value of the money bag")]
    private int _moneyBagMaxValue = 100;

    public override void ApplyReward()
    {
        Vector3 spawnPoint = LevelManager.Services.CurrentRoom.SpawnPointClosestToCenter.position;

        for (int i = 0; i < _moneyBagSpawnCount; i++)
        {
            Vector3 spawnPosition = spawnPoint + (Vector3)(Random.insideUnitCircle * _moneyBagSpawnRadius);
            // Integer Random.Range excludes the max, so the +1 makes it inclusive: the defaults of
            // 85 and 100 give one of 16 values.
            int moneyValue = Random.Range(_moneyBagMinValue, _moneyBagMaxValue + 1);
            CollectiblesManager.Services.SpawnMoneyBags(spawnPosition, moneyValue);
        }
    }
}
