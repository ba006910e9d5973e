/*
 * Unlock condition that is met once enemy kills reach the serialized target, counting the current
 * run's transient counts and the player's saved stats, each summed over every enemy key. Progress
 * notifications come straight from the run data's kill-count event. Progress is capped at the
 * target, so it never reads higher than the requirement.
 */
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/All Enemies Killed")]
public class ScriptableCondition_AllEnemiesAtLeastKilled : ScriptableCondition
{
    [SerializeField] int _value = 100;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().EnemiesKilledCountChanged += subscriber;
    }
    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().EnemiesKilledCountChanged -= subscriber;
    }
    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }
    public override string GetDescription()
    {
        return "Kill a total of <#> enemies".Localize().Replace("<#>", _value.ToString());
    }
    public override int GetProgressAsInteger()
    {
        int sessionKillCount = CurrentRunTransientData.Get().enemiesKilledCount.Values.Sum();
        int totalKillCount = GameplayManager.GetPlayerPersistenceStats().enemiesKilledCount.Values.Sum();
        // Run kills and saved kills add together before the cap: with a target of 100, 70 in the
        // run plus 50 saved reads 100.
        return Mathf.Min(sessionKillCount + totalKillCount, _value);
    }
    public override int GetRequirementAsInteger()
    {
        return _value;
    }
    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().enemiesKilledCount.Clear();
    }
    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled()) return;

        // Progress already includes this run's kills, so only the gap goes into saved stats. With
        // target 100 and progress 70, this adds 30 under a debug key, creating the key or
        // increasing it.
        int missingKillCount = GetRequirementAsInteger() - GetProgressAsInteger();
        if (!GameplayManager.GetPlayerPersistenceStats().enemiesKilledCount.TryAdd("Debug_Enemy", missingKillCount))
            GameplayManager.GetPlayerPersistenceStats().enemiesKilledCount["Debug_Enemy"] += missingKillCount;
    }
}
