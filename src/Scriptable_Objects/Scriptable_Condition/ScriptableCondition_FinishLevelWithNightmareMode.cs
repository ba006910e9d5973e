/*
 * Counts distinct levels cleared with at least _nightmareModeThreshold Nightmare conditions,
 * capped at _value. Qualifying levels from the run data and from the saved stats are merged in one
 * set. Listeners attach to the run data's LevelClearedWithNightmareMode event, and the debug
 * methods write only saved data.
 */
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using Utilities.Extensions;

[CreateAssetMenu(menuName = "Scriptable Condition/Finish Level With Nightmare Modes")]
public class ScriptableCondition_FinishLevelWithNightmareMode : ScriptableCondition
{
    /// <summary>
    /// Minimum value a level's entry needs before the level counts toward progress.
    /// </summary>
    [SerializeField]
    private int _nightmareModeThreshold;
    [SerializeField]
    private int _value;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var currentRunData = CurrentRunTransientData.Get();
        currentRunData.LevelClearedWithNightmareMode += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var currentRunData = CurrentRunTransientData.Get();
        currentRunData.LevelClearedWithNightmareMode -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        string firstNumberString = _value.ToString();
        string secondNumberString = _nightmareModeThreshold.ToString();

        // The case of one level with one condition has its own sentence with no placeholders.
        if (_value == 1 && _nightmareModeThreshold == 1)
        {
            return "Complete one level in Nightmare mode.".Localize();
        }

        if (_value == 3)
            firstNumberString = "3";
        else if (_value == 5)
            firstNumberString = "5";

        if (_nightmareModeThreshold == 3)
            secondNumberString = "3";

        // The two ReplaceFirst calls are applied in order, the level count first and the threshold
        // second.
        string description = "Complete <#> levels with at least <#> different Nightmare Conditions.".Localize();
        return description
            .ReplaceFirst("<#>", firstNumberString)
            .ReplaceFirst("<#>", secondNumberString);
    }

    public override int GetProgressAsInteger()
    {
        // A set, so a level that qualifies in both run and saved data counts once.
        HashSet<LevelId> validLevels = new HashSet<LevelId>();
        var currentRunData = CurrentRunTransientData.Get();
        foreach (var currentRunPair in currentRunData.levelClearedWithNightmareModes)
        {
            // Compared against the threshold: with a threshold of 3, an entry of 2 is skipped.
            bool hasQualify = currentRunPair.Value >= _nightmareModeThreshold;
            if (hasQualify)
                validLevels.Add(currentRunPair.Key);
        }

        var persistentData = GameplayManager.GetPlayerPersistenceStats();
        foreach (var persistentDataPair in persistentData.levelClearedWithNightmareModes)
        {
            bool hasQualify = persistentDataPair.Value >= _nightmareModeThreshold;
            if (hasQualify)
                validLevels.Add(persistentDataPair.Key);
        }

        // Example: levels A and B qualify in the run, and B and C in saved data, giving 3 distinct
        // levels.
        return Mathf.Min(validLevels.Count, _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        var persistentData = GameplayManager.GetPlayerPersistenceStats();
        persistentData.levelClearedWithNightmareModes.Clear();
    }
    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled()) return;
        // Starts from the full requirement, not the shortfall.
        int missingProgress = GetRequirementAsInteger();
        var persistentData = GameplayManager.GetPlayerPersistenceStats();
        // Walks LevelId values in declaration order, writing 3 for each until _value levels have
        // been written.
        foreach (LevelId levelID in System.Enum.GetValues(typeof(LevelId)))
        {
            if (missingProgress <= 0)
                return;
            persistentData.levelClearedWithNightmareModes[levelID] = 3;
            missingProgress--;
        }
    }
}
