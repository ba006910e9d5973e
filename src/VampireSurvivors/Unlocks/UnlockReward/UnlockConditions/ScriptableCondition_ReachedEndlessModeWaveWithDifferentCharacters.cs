/*
 * Counts distinct characters whose highest endless-mode wave, in the current run or saved stats,
 * is at least _waveThreshold. The count is capped at _value. The description has two identical
 * placeholders that are filled in order. The debug fill writes a fixed wave value for characters
 * in enum order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CalveDex;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Reached Endless Mode Wave With Different Characters")]
public class ScriptableCondition_ReachedEndlessModeWaveWithDifferentCharacters : ScriptableCondition
{
    /// <summary>
    /// Wave that a character's best must reach; the comparison is inclusive.
    /// </summary>
    [SerializeField] private int _waveThreshold;
    [SerializeField] private int _value;
    
    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData.Get().EndlessModeHighestWaveChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData.Get().EndlessModeHighestWaveChanged -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        string text = ($"Reach Wave <#> in Endless Mode with <#> different characters.")
            .Localize();
        // The Regex is built from the escaped "<#>" and has a count of 1, so it replaces only the
        // first placeholder with the wave. The string Replace then fills the remaining one with
        // _value. Example: threshold 30 and value 3 gives "Reach Wave 30 … with 3 different
        // characters". Running the plain Replace first would put _value in both slots.
        return new Regex(@"" + Regex.Escape("<#>") +"")
            .Replace(text, _waveThreshold.ToString(), 1)
            .Replace("<#>", _value.ToString());
    }

    public override int GetProgressAsInteger()
    {
        // A set, so a character qualifying in both sources counts once.
        HashSet<PlayableCharacter> killingCharacters = new HashSet<PlayableCharacter>();
        
        foreach (KeyValuePair<PlayableCharacter, int> currentRunPair in CurrentRunTransientData.Get()
                     .endlessModeHighestWave)
        {
            // Inclusive: a best wave of exactly 30 meets a threshold of 30.
            if (currentRunPair.Value >= _waveThreshold)
            {
                killingCharacters.Add(currentRunPair.Key);
            }
        }
        
        foreach (KeyValuePair<PlayableCharacter, int> currentRunPair in GameplayManager.GetPlayerPersistenceStats()
                     .endlessModeHighestWave)
        {
            if (currentRunPair.Value >= _waveThreshold)
            {
                killingCharacters.Add(currentRunPair.Key);
            }
        }

        // Example: 5 qualifying characters with _value 3 reports 3.
        return Mathf.Min(killingCharacters.Count, _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().endlessModeHighestWave.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
        {
            return;
        }
        
        int requirement = GetRequirementAsInteger();
        PlayerPersistentProgressionStats persistentProgressionStats = GameplayManager.GetPlayerPersistenceStats();
        // Writes 70 as the highest wave for each PlayableCharacter in declaration order, stopping
        // once the requirement's number of characters has been written.
        foreach (PlayableCharacter character in Enum.GetValues(typeof(PlayableCharacter)))
        {
            if (requirement <= 0)
            {
                return;
            }

            persistentProgressionStats.endlessModeHighestWave[character] = 70;
            requirement--;
        }
    }
}
