/*
 * Tracks how many level completions one character has, summing the per-level counts from the
 * current run and from the persisted stats. In Default mode both sources count. In Costume mode
 * only persisted completions count. Updates are signalled by the run data's CharacterBeatLevel
 * event, and the wording of the description depends on the mode.
 */
using System;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Finish Different Level With Specific Character")]
public class ScriptableCondition_FinishLevelWithSpecificCharacter : ScriptableCondition
{
    [SerializeField] private int _value;
    [SerializeField] private CharacterData _characterData;

    /// <summary>
    /// Chooses both the wording of the description and whether completions from the current run
    /// count toward progress.
    /// </summary>
    [SerializeField] private CharacterLevelConditionID characterLevelConditionID;

    private enum CharacterLevelConditionID
    {
        Default,
        Costume
    }

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().CharacterBeatLevel += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().CharacterBeatLevel -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        string description;

        switch (characterLevelConditionID)
        {
            case CharacterLevelConditionID.Default:
                // With _value 3 the text reads "Finish <#> stages with X." and then becomes "3
                // stages". With 1 it reads "a stage". With 0 or less the phrase is empty. Localize
                // runs on the sentence after the character name has been inserted.
                description = $"Finish {(_value > 1 ? "<#> stages" : _value == 1 ? "a stage" : "")} with {_characterData.CharacterName}."
                    .Localize()
                    .Replace("<#>", _value.ToString());
                break;
            case CharacterLevelConditionID.Costume:
                description = $"Use {_characterData.CharacterName} at least <#> times to complete a stage."
                    .Localize()
                    .Replace("<#>", _value.ToString());
                break;
            default:
                description = "";
                break;
        }

        return description;
    }

    public override int GetProgressAsInteger()
    {
        var sessionData = CurrentRunTransientData.Get();
        var playerData = GameplayManager.GetPlayerPersistenceStats();
        var combinedProgress = new System.Collections.Generic.Dictionary<LevelId, int>();

        // In Costume mode this block is skipped, so only completions already in persisted stats
        // count.
        if (characterLevelConditionID == CharacterLevelConditionID.Default  &&
            sessionData.characterBeatLevel.TryGetValue(_characterData.CharacterID, out var sessionDict))
            foreach (var kvp in sessionDict)
                if (!combinedProgress.TryAdd(kvp.Key, kvp.Value))
                    combinedProgress[kvp.Key] += kvp.Value;

        if (playerData.characterBeatLevel.TryGetValue(_characterData.CharacterID, out var playerDict))
            foreach (var kvp in playerDict)
                if (!combinedProgress.TryAdd(kvp.Key, kvp.Value))
                    combinedProgress[kvp.Key] += kvp.Value;

        // This sums completion counts rather than counting distinct levels. For example, run
        // {L1:1} and persisted {L1:2, L2:1} give 4, then the result is capped at _value.
        return Mathf.Min(combinedProgress.Sum(x => x.Value), _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        // Clears the records of every character, not just this one.
        GameplayManager.GetPlayerPersistenceStats().characterBeatLevel
            .Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
            return;

        // The shortfall is the requirement minus current progress. For example, requirement 5 with
        // progress 2 passes 3, recorded against LEVEL1 for this character.
        var missingCount = GetRequirementAsInteger() - GetProgressAsInteger();
        GameplayManager.GetPlayerPersistenceStats()
            .SetLevelHasBeatenWithCharacter(LevelId.LEVEL1, _characterData.CharacterID, missingCount);
    }
}
