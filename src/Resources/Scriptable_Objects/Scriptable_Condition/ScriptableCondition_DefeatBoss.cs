/*
 * Tracks whether one configured boss has ever been beaten, reading only the player's persistent
 * stats. A positive best-defeat time or a positive kill count under the boss's UniqueId counts as
 * beaten, so progress is 0 or 1 against a fixed requirement of 1. Listeners attach to the run
 * data's BossToTimeDefeatedChanged event, although progress itself never reads run data.
 */
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Scriptable Condition/Defeat Boss")]
public class ScriptableCondition_DefeatBoss : ScriptableCondition
{
    [SerializeField]
    private EnemyData _bossData;
    /// <summary>
    /// Inserted between "Defeat " and the boss name. _appendTextAfterBossName goes after the name
    /// and before " Boss".
    /// </summary>
    [SerializeField]
    private string _prependTextAfterBossName = string.Empty;
    [SerializeField]
    private string _appendTextAfterBossName = string.Empty;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().BossToTimeDefeatedChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().BossToTimeDefeatedChanged -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        var template = "Defeat " + _prependTextAfterBossName + "<#>" + _appendTextAfterBossName + " Boss";
        // The boss name is substituted before Localize runs, so Localize receives the finished
        // sentence with the name already in it.
        template = template.Replace("<#>", _bossData.Name).Localize();
        return template;
    }

    public override int GetProgressAsInteger()
    {
        // Either record is enough; progress is 0 only when both checks fail.
        if (!IsBossDefeatedFromTimeCounter() && !IsBossDefeatedFromAllEnemiesDefeatedCounter())
            return 0;
        return 1;
    }

    private bool IsBossDefeatedFromTimeCounter()
    {
        var playerPersistenceStats = GameplayManager.GetPlayerPersistenceStats();
        var hasFinishBossBefore =
            playerPersistenceStats.bossToLeastTimeDefeated.TryGetValue(_bossData.UniqueId, out var timeToDefeated);
        // A stored time of 0 or less is treated as not beaten.
        return hasFinishBossBefore && timeToDefeated > 0;
    }

    private bool IsBossDefeatedFromAllEnemiesDefeatedCounter()
    {
        var playerPersistenceStats = GameplayManager.GetPlayerPersistenceStats();
        var hasFinishBossBefore =
            playerPersistenceStats.enemiesKilledCount.TryGetValue(_bossData.UniqueId, out var count);
        return hasFinishBossBefore && count > 0;
    }

    public override int GetRequirementAsInteger()
    {
        return 1;
    }

    public override void Debug_ResetProgress()
    {
        // Both records are removed, because either one alone makes progress 1.
        GameplayManager.GetPlayerPersistenceStats().bossToLeastTimeDefeated.Remove(_bossData.UniqueId);
        GameplayManager.GetPlayerPersistenceStats().enemiesKilledCount.Remove(_bossData.UniqueId);
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
            return;
        // Raises the saved kill count by one, or creates the entry at 1. That is enough for
        // IsBossDefeatedFromAllEnemiesDefeatedCounter to return true.
        if (!GameplayManager.GetPlayerPersistenceStats().enemiesKilledCount.TryAdd(_bossData.UniqueId, 1))
        {
            GameplayManager.GetPlayerPersistenceStats().enemiesKilledCount[_bossData.UniqueId] += 1;
        }
    }
}
