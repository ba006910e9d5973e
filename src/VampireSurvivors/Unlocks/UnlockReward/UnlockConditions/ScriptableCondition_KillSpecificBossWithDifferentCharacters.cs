/*
 * Counts how many different playable characters have beaten one configured enemy, and caps that
 * count at the required number. It merges the current run with saved progression. Listeners are
 * hooked to the run's kill-with-character event, and the count itself is never stored. It is
 * rebuilt from both sources each time GetProgressAsInteger is called, and IsFulfilled compares it
 * with the same _value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Kill Specific Boss With Different Characters")]
public class ScriptableCondition_KillSpecificBossWithDifferentCharacters : ScriptableCondition
{
    [Header("Settings")]
    [SerializeField] private EnemyData _enemy;

    /// <summary>
    /// The number of distinct characters required; it is also the ceiling applied to the reported
    /// progress.
    /// </summary>
    [SerializeField] private int _value;
    
    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData.Get().KillEnemyUsingCharacter += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData.Get().KillEnemyUsingCharacter -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        return ($"Defeat {_enemy.Name} using <#> different characters.").Localize().Replace("<#>", _value.ToString());
    }

    public override int GetProgressAsInteger()
    {
        PlayerPersistentProgressionStats playerPersistentProgressionStats = GameplayManager.GetPlayerPersistenceStats();
        CurrentRunTransientData currentRunTransientData = CurrentRunTransientData.Get();
        // A set, so a character found both in this run and in saved stats counts once. Example:
        // run character A, saved A and B gives 2.
        HashSet<PlayableCharacter> killingCharacters = new HashSet<PlayableCharacter>();
        
        // The run's counts are keyed by enemy only, so any kill of this enemy this run is credited
        // to whichever character is currently in use.
        if( currentRunTransientData.enemiesKilledWithCharacterCount.ContainsKey(_enemy.UniqueId)
            && currentRunTransientData.enemiesKilledWithCharacterCount[_enemy.UniqueId] > 0)
        {
            killingCharacters.Add(currentRunTransientData.currentlyUsedCharacter);
        }
        
        foreach (KeyValuePair<PlayableCharacter,Dictionary<string, int>> pairs in playerPersistentProgressionStats.characterBeatEnemy)
        {
            if (pairs.Value.ContainsKey(_enemy.UniqueId) && pairs.Value[_enemy.UniqueId] > 0)
            {
                killingCharacters.Add(pairs.Key);
            }
        }
        
        // Capping keeps progress within the requirement, e.g. 5 characters with _value 3 reports
        // 3.
        return Mathf.Min(killingCharacters.Count, _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        // Clears the entire saved character-to-enemy map, so every enemy's per-character record is
        // wiped, not only this one.
        GameplayManager.GetPlayerPersistenceStats().characterBeatEnemy.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
    }
}
