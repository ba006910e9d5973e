/*
 * Counts how many bosses in EnemyBossDataContainer.AllData have been killed at least
 * _defeatThreshold times. For each boss it adds this run's kill count from CurrentRunTransientData
 * to the saved count in the player's persistent stats. The condition is fulfilled when that number
 * of bosses reaches the total number of bosses. Progress listeners attach to the run data's
 * KillEnemyUsingCharacter event, and the debug methods change only persistent counts.
 */
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Defeat All Bosses")]
public class ScriptableCondition_DefeatAllBosses : ScriptableCondition
{
    /// <summary>
    /// Minimum combined kill count one boss needs before it counts toward progress.
    /// </summary>
    [SerializeField]
    private int _defeatThreshold;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var currentRunTransientData = CurrentRunTransientData.Get();
        currentRunTransientData.KillEnemyUsingCharacter += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var currentRunTransientData = CurrentRunTransientData.Get();
        currentRunTransientData.KillEnemyUsingCharacter -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        var template = "Defeat all bosses at least <#> times each.";
        template = template.Localize().Replace("<#>", _defeatThreshold.ToString());
        return template;
    }

    public override int GetProgressAsInteger()
    {
        var allBossesData = EnemyBossDataContainer.AllData;
        PlayerPersistentProgressionStats playerStats =
            GameplayManager.GetPlayerPersistenceStats();
        CurrentRunTransientData currentRunTransientData =
            CurrentRunTransientData.Get();

        // Per-boss totals. A boss gets an entry only if the run data or the persistent stats hold
        // a kill record for it, so a boss never killed adds nothing.
        Dictionary<EnemyData, int> enemyToKillCount_Summation = new Dictionary<EnemyData, int>();

        foreach (var boss in allBossesData)
        {
            // check current run data
            if (currentRunTransientData.enemiesKilledCount.TryGetValue(boss.UniqueId, out var currentKillCount))
            {
                enemyToKillCount_Summation.TryAdd(boss, currentKillCount);
            }

            // check player persistent data as well
            if (playerStats.enemiesKilledCount.TryGetValue(boss.UniqueId, out var persistentKillCount))
            {
                // TryAdd fails when the run-data step already inserted this boss, so the saved
                // count is added on top: 2 kills this run plus 3 saved gives 5.
                if (!enemyToKillCount_Summation.TryAdd(boss, persistentKillCount))
                    enemyToKillCount_Summation[boss] += persistentKillCount;
            }
        }

        // Example: with a threshold of 5 and totals of 5, 4 and 7 for three bosses, progress is 2
        // against a requirement of 3.
        return
            enemyToKillCount_Summation.Count(boss => boss.Value >= _defeatThreshold);
    }

    public override int GetRequirementAsInteger()
    {
        return EnemyBossDataContainer.AllData.Count;
    }

    public override void Debug_ResetProgress()
    {
        // Clears saved kill counts for every enemy, not only bosses, and leaves run data
        // untouched.
        GameplayManager.GetPlayerPersistenceStats().enemiesKilledCount.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        var playerStats = GameplayManager.GetPlayerPersistenceStats();
        foreach (var bossData in EnemyBossDataContainer.AllData)
        {
            // Adds the full threshold to each boss's saved count, or creates the entry at the
            // threshold. Every boss then reaches the threshold from persistent data alone.
            if (!playerStats.enemiesKilledCount.TryAdd(bossData.UniqueId, _defeatThreshold))
            {
                playerStats.enemiesKilledCount[bossData.UniqueId] += _defeatThreshold;
            }
        }
    }
}
