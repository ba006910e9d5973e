/*
 * Counts boss kills credited to one character by merging the run's and the saved characterBeatBoss
 * maps. Each map is keyed by character id, then by boss key, with a kill count. Progress is the
 * sum over all bosses capped at _killCount, so repeat kills of one boss each count. Listeners
 * attach to the run data's BossesDefeated event, and the debug methods edit only saved data.
 */
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Scriptable Condition/Kill Boss Using Character")]
public class ScriptableCondition_FinishBossUsingCharacter : ScriptableCondition
{
    [SerializeField][Header("Settings")]
    private int _killCount;
    [SerializeField]
    private CharacterData _characterData;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var currentRunData = CurrentRunTransientData.Get();
        currentRunData.BossesDefeated += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var currentRunData = CurrentRunTransientData.Get();
        currentRunData.BossesDefeated -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        var isPlural = _killCount > 1;
        // The singular or plural form is chosen in English before Localize, and the count replaces
        // <#> afterwards.
        string template = "Defeat <#> " + (isPlural ? "Bosses" : "Boss") + " using " + _characterData.CharacterName + ".";
        template = template.Localize().Replace("<#>", _killCount.ToString());
        return template;
    }

    public override int GetProgressAsInteger()
    {
        CurrentRunTransientData currentRunData = CurrentRunTransientData.Get();
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();

        // Merge results of character ended a boss's life from both places.
        Dictionary<string, int> bossTotalKilledCount = new Dictionary<string, int>();

        // A character with no entry in the run map adds nothing from this run.
        if (currentRunData.characterBeatBoss.TryGetValue(_characterData.CharacterID, out Dictionary<string, int> bossHasFinished))
        {
            foreach (var bossPair in bossHasFinished)
            {
                // TryAdd can fail only when the boss key already exists. That cannot happen in
                // this first loop over a fresh dictionary, but in the second loop it happens when
                // a boss appears in both sources.
                if (!bossTotalKilledCount.TryAdd(bossPair.Key, bossPair.Value))
                    bossTotalKilledCount[bossPair.Key] += bossPair.Value;
            }
        }

        if (persistentStats.characterBeatBoss.TryGetValue(_characterData.CharacterID, out Dictionary<string, int> persistentKillCount))
        {
            foreach (var bossPair in persistentKillCount)
            {
                if (!bossTotalKilledCount.TryAdd(bossPair.Key, bossPair.Value))
                    bossTotalKilledCount[bossPair.Key] += bossPair.Value;
            }
        }

        // Example: run {A:1} and saved {A:2, B:1} merge to {A:3, B:1}, a total of 4; with a
        // _killCount of 3, progress is 3.
        int totalKillCount = bossTotalKilledCount.Sum(x => x.Value);
        return Mathf.Min(totalKillCount, _killCount);
    }

    public override int GetRequirementAsInteger()
    {
        return _killCount;
    }

    public override void Debug_ResetProgress()
    {
        // Clears saved kills for every character, not only this one.
        GameplayManager.GetPlayerPersistenceStats().characterBeatBoss.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled()) return;
        // Shortfall between requirement and progress: a requirement of 5 with progress of 2 gives
        // 3.
        int misingProgress = GetRequirementAsInteger() - GetProgressAsInteger();
        var playerPersistenceStats = GameplayManager.GetPlayerPersistenceStats();
        // Creates the character's inner map when absent, so the index lookups that follow succeed.
        if (!playerPersistenceStats.characterBeatBoss.TryGetValue(_characterData.CharacterID, out Dictionary<string, int> defaultValue))
        {
            defaultValue = new Dictionary<string, int>();
            playerPersistenceStats.characterBeatBoss.Add(_characterData.CharacterID, defaultValue);
        }

        // Sets a placeholder boss entry to the shortfall; an existing placeholder is overwritten,
        // not added to.
        if (!playerPersistenceStats.characterBeatBoss[_characterData.CharacterID].TryAdd("DebugBoss", misingProgress))
        {
            playerPersistenceStats.characterBeatBoss[_characterData.CharacterID]["DebugBoss"] = misingProgress;
        }
    }
}
