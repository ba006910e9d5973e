/*
 * Fulfilled once any boss has a recorded best defeat time at or under _value seconds. Both the
 * player's saved bossToLeastTimeDefeated map and the current run's map are checked. Each map
 * yields its smallest time truncated to int, or int.MaxValue when empty, and the smaller of the
 * two gives progress 0 or 1. Listeners attach to the run data's BossToTimeDefeatedChanged event.
 */
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Finish Any Boss Fight Under Seconds")]
public class ScriptableCondition_FinishAnyBossFightUnderSeconds : ScriptableCondition
{
    [SerializeField]
    private int _value = 100;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var currentRunData = CurrentRunTransientData.Get();
        currentRunData.BossToTimeDefeatedChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var currentRunData = CurrentRunTransientData.Get();
        currentRunData.BossToTimeDefeatedChanged -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        string description = "Finish a Boss fight within <#>s";
        description = description.Localize();
        return description.Replace("<#>", _value.ToString());
    }

    public override int GetProgressAsInteger()
    {
        int currentRunTime = GetBossLeastTimeDefeatedThisRun();
        int persistentTime = GetBossLeastTimeDefeatedAllRuns();
        // A time equal to _value still passes: a best of 30 with a _value of 30 gives 1. With both
        // maps empty, int.MaxValue gives 0.
        if (Mathf.Min(currentRunTime, persistentTime) > _value)
            return 0;
        return 1;
    }

    private int GetBossLeastTimeDefeatedThisRun()
    {
        // Reads the saved stats map.
        PlayerPersistentProgressionStats stats = GameplayManager.GetPlayerPersistenceStats();
        // An empty map returns int.MaxValue, so it never wins the Min in GetProgressAsInteger.
        if (stats.bossToLeastTimeDefeated.Count == 0)
            return int.MaxValue;
        // The float times are cast to int, dropping the fraction: 30.9 becomes 30.
        return (int)stats.bossToLeastTimeDefeated.Values.Min();
    }

    private int GetBossLeastTimeDefeatedAllRuns()
    {
        // Reads the current run's map.
        CurrentRunTransientData currentRunData = CurrentRunTransientData.Get();
        if (currentRunData.bossToLeastTimeDefeated.Count == 0)
            return int.MaxValue;
        return (int)currentRunData.bossToLeastTimeDefeated.Values.Min();
    }

    public override int GetRequirementAsInteger()
    {
        return 1;
    }

    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().bossToLeastTimeDefeated.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
            return;
        // Adds a placeholder boss with time 0, which passes any non-negative _value. TryAdd leaves
        // an existing placeholder unchanged.
        GameplayManager.GetPlayerPersistenceStats().bossToLeastTimeDefeated.TryAdd("Debug_Boss", 0f);
    }
}
