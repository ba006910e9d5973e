/*
 * Tracks how many kill-route victims have been doomed with one configured character, toward a
 * target count. Progress adds the current run's victim counts, only when that run uses the
 * character, to the persistent per-character counts, and caps the sum at the target. Listeners are
 * attached to the current run's VictimsDoomedChanged event. Debug methods clear or top up the
 * persistent table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Kill Victim Using Character")]
public class ScriptableCondition_HasKillVictimUsingCharacter : ScriptableCondition
{
    [Header("Settings")]
    [SerializeField] private int _killCount;
    [SerializeField] private CharacterData _characterData;
    
    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData data = CurrentRunTransientData.Get();
        data.VictimsDoomedChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData data = CurrentRunTransientData.Get();
        data.VictimsDoomedChanged -= subscriber;
    }

    public override bool IsFulfilled() => GetProgressAsInteger() >= GetRequirementAsInteger();

    /// <summary>
    /// The character name is joined in before Localize, so the text passed to Localize includes it;
    /// the count placeholder is filled only afterwards.
    /// </summary>
    public override string GetDescription() => ("Do the Kill Route using " + _characterData.CharacterName + " <#> times.").Localize().Replace("<#>", _killCount.ToString());

    public override int GetProgressAsInteger()
    {
        int progress = 0;
        PlayerPersistentProgressionStats persistenceStats = GameplayManager.GetPlayerPersistenceStats();
        
        
        //Check current run data
        CurrentRunTransientData currentRunData = CurrentRunTransientData.Get();
        // Counts from the current run apply only when that run is played with this character.
        if (currentRunData.currentlyUsedCharacter == _characterData.CharacterID)
        {
            progress = currentRunData.victimsDoomed.Sum(x => x.Value);
        }
        //Check character persistence data
        if (persistenceStats.characterDoomVictimCount.TryGetValue(key: _characterData.CharacterID, value: out var characterProgress))
        {
            progress += characterProgress.Sum(x => x.Value);
        }
        // For example, run victims {a:2, b:1} plus stored {a:4} give 7, which a _killCount of 5
        // caps to 5.
        return Mathf.Min(progress, _killCount);
    }

    public override int GetRequirementAsInteger() => _killCount;

    public override void Debug_ResetProgress()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        // This empties the whole per-character table, not just this character's entry.
        persistentStats.characterDoomVictimCount.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
        {
            return;
        }

        int addedProgressValue = GetRequirementAsInteger() - GetProgressAsInteger();
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();

        if (!persistentStats.characterDoomVictimCount.TryGetValue(key: _characterData.CharacterID, value: out var characterProgress))
        {
            characterProgress = new Dictionary<string, int>();
            persistentStats.characterDoomVictimCount.Add(key: _characterData.CharacterID, value: characterProgress);
        }

        // The missing amount is stored under a fixed key, overwriting any earlier value there.
        if (!characterProgress.TryAdd("DebugVictim", addedProgressValue))
        {
            characterProgress["DebugVictim"] = addedProgressValue;
        }
    }
}
