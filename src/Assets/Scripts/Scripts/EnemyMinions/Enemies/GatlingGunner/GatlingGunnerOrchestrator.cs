/*
 * Tracks alive gatling gunners, which are machine gunners whose data is in a configured set. It
 * switches them all to chase the player once room progress crosses a threshold or, if enabled,
 * when spawning ends. The switch happens once per room: a flag blocks repeats, makes gunners
 * spawned later chase at once, and is cleared when the player changes room. Data assets are loaded
 * synchronously in Awake, so the set is ready before any spawn event is handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CalveDex.Managers;

/// <summary>
/// Orchestrates the movement pattern of Gatling Gunners
/// </summary>
[DisallowMultipleComponent]
public class GatlingGunnerOrchestrator : MonoBehaviour
{
    [Header("Settings")]
    [Range(0f, 1f)]
    [SerializeField] private float _moveTowardsPlayerOnRoomProgressThreshold = 0.75f;
    [SerializeField] private bool _moveTowardsPlayerOnNoMoreEnemiesSpawning = true;

    [Header("Asset Dependencies")] 
    [SerializeField] List<UnityEngine.AddressableAssets.AssetReferenceT<EnemyData>> _gatlingGunnerDataAssets;
    
    private LevelManager _levelManager;
    private EnemyManager _enemyManager;

    private readonly HashSet<MachineGunnerEnemy> _aliveGatlingGunnerEnemies = new HashSet<MachineGunnerEnemy>();
    private HashSet<EnemyData> _gatlingGunnerDatas;
    private bool _isStartedMovingTowardsPlayer;

    private void Awake()
    {
        _enemyManager = GetComponent<EnemyManager>();
        _levelManager = LevelManager.Services;

        // ToList starts every load before any is awaited; WaitForCompletion then blocks for each,
        // and duplicates collapse in the hash set.
        _gatlingGunnerDatas = _gatlingGunnerDataAssets
            .Select(d => d.LoadAssetAsync())
            .ToList()
            .Select(op => op.WaitForCompletion())
            .ToHashSet();
    }

    private void OnEnable()
    {
        _enemyManager.OnEnemySpawn.AddListener(OnEnemySpawned);
        _enemyManager.OnEnemyDespawn.AddListener(OnEnemyDespawned);
        _enemyManager.OnNoMoreEnemiesToSpawn += OnNoMoreEnemiesToSpawn;
        _levelManager.onPlayerChangedRoom.AddListener(OnPlayerChangedRoom);
    }
    
    private void OnDisable()
    {
        _enemyManager.OnEnemySpawn.RemoveListener(OnEnemySpawned);
        _enemyManager.OnEnemyDespawn.RemoveListener(OnEnemyDespawned);
        _enemyManager.OnNoMoreEnemiesToSpawn -= OnNoMoreEnemiesToSpawn;
        
        // Guarded in case the level manager is already gone during teardown.
        if (_levelManager != null)
            _levelManager.onPlayerChangedRoom.RemoveListener(OnPlayerChangedRoom);
    }

    private void OnPlayerChangedRoom()
    {
        _isStartedMovingTowardsPlayer = false;
    }

    /// <summary>
    /// The threshold is checked on every spawn, whether the spawned enemy is a gunner or not.
    /// </summary>
    private void OnEnemySpawned(Enemy enemy)
    {
        if (enemy is MachineGunnerEnemy gatlingEnemy && _gatlingGunnerDatas.Contains(gatlingEnemy.Data))
        {
            _aliveGatlingGunnerEnemies.Add(gatlingEnemy);

            // New Gatling Gunner has been spawned, just move towards player
            if (_isStartedMovingTowardsPlayer)
            {
                gatlingEnemy.SetMoveTargetAsPlayer();
            }
        }

        SetAllGatlingGunnersToMoveTowardsPlayerIfThresholdMet();
    }

    private void OnEnemyDespawned(Enemy enemy)
    {
        // No data check is needed here; removing an enemy the set never held changes nothing.
        if (enemy is MachineGunnerEnemy gatlingEnemy)
        {
            _aliveGatlingGunnerEnemies.Remove(gatlingEnemy);
        }
    }

    private void OnNoMoreEnemiesToSpawn()
    {
        if (_moveTowardsPlayerOnNoMoreEnemiesSpawning)
        {
            SetAllGatlingGunnersToMoveTowardsPlayer();
        }
    }

    private void SetAllGatlingGunnersToMoveTowardsPlayerIfThresholdMet()
    {
        // Progress is the HP still in the pool plus the initial HP of spawned enemies, over the
        // original pool. e.g. (300 + 100) / 1000 = 0.4, which inverts to 0.6 and falls short of
        // the default 0.75.
        var progress = 
            (_enemyManager.RemainingTotalSpawnHpPool + _enemyManager.TotalSpawnedEnemiesInitialHp)
            / _enemyManager.OriginalTotalSpawnHpPool;

        // invert because progress here is how much HP is left
        var inverseProgress = 1f - progress;

        if (inverseProgress >= _moveTowardsPlayerOnRoomProgressThreshold)
        {
            SetAllGatlingGunnersToMoveTowardsPlayer();
        }
    }

    /// <summary>
    /// The guard makes the bulk switch happen once until the room changes; gunners spawned
    /// afterward are switched one by one in OnEnemySpawned.
    /// </summary>
    private void SetAllGatlingGunnersToMoveTowardsPlayer()
    {
        if (_isStartedMovingTowardsPlayer)
            return;

        _isStartedMovingTowardsPlayer = true;
        
        foreach (var gatlingEnemy in _aliveGatlingGunnerEnemies)
        {
            gatlingEnemy.SetMoveTargetAsPlayer();
        }
    }
}
