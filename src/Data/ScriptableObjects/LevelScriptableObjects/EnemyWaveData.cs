using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One enemy type a wave can spawn, with how often it is picked compared to the others of the wave.
/// </summary>
[Serializable]
public class EnemyWaveSpawnData
{
    public Enemy EnemyPrefab;
    [Min(0f)]
    public float SpawnWeight = 1f;
}

/// <summary>
/// The enemies a room's wave is made of: the enemy types with their spawn weights,
/// and how many of them turn elite once the wave's HP pool runs low.
/// </summary>
[CreateAssetMenu(fileName = "New Enemy Wave Data", menuName = "Enemy Wave Data")]
public class EnemyWaveData : ScriptableObject
{
    [SerializeField]
    private List<EnemyWaveSpawnData> _enemySpawnData = new List<EnemyWaveSpawnData>();

    [Header("Elite Enemies")]
    [Min(0)]
    public int eliteEnemiesToSpawn;
    [Range(0f, 1f), Tooltip("Elite enemies spawn once the remaining part of the wave's HP pool is at or below this fraction")]
    public float eliteEnemySpawnThreshold = 0.5f;

    public List<EnemyWaveSpawnData> EnemySpawnData => _enemySpawnData;

    public Enemy GetRandomEnemyInMyData()
    {
        return GetRandomEnemyInList(_enemySpawnData);
    }

    public Enemy GetRandomEnemyInList(List<EnemyWaveSpawnData> spawnDataList)
    {
        float totalWeight = 0f;
        foreach (var spawnData in spawnDataList)
        {
            if (spawnData.EnemyPrefab != null && spawnData.SpawnWeight > 0f)
            {
                totalWeight += spawnData.SpawnWeight;
            }
        }

        if (totalWeight <= 0f)
        {
            return null;
        }

        float randomWeight = UnityEngine.Random.Range(0f, totalWeight);
        Enemy lastEnemy = null;
        foreach (var spawnData in spawnDataList)
        {
            if (spawnData.EnemyPrefab == null || spawnData.SpawnWeight <= 0f)
            {
                continue;
            }

            lastEnemy = spawnData.EnemyPrefab;
            if (randomWeight < spawnData.SpawnWeight)
            {
                return spawnData.EnemyPrefab;
            }

            randomWeight -= spawnData.SpawnWeight;
        }

        return lastEnemy;
    }
}
