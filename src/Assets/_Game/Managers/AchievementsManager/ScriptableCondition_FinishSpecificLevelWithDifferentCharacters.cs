/*
 * Counts the distinct characters that have beaten one specific level at least once, merging the
 * characterBeatLevel maps from the current run and from persisted stats. The count is capped at
 * the target. Updates are signalled by the run data's CharacterBeatLevel event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Finish Specific Level With Different Characters")]
public class ScriptableCondition_FinishSpecificLevelWithDifferentCharacters : ScriptableCondition
{
    [Header("Settings")]
    [SerializeField] private int _targetCharacterCount;
    [SerializeField] private LevelData _levelData;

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
        // Any target of 1 or less uses the singular "character".
        var characterString = _targetCharacterCount > 1 ? "characters" : "character";

        return $"Finish {_levelData.LevelName} with <#> different {characterString}."
            .Localize()
            .Replace("<#>", _targetCharacterCount.ToString());
    }

    public override int GetProgressAsInteger()
    {
        // A set keeps a character found in both sources from counting twice. For example, run {A}
        // and persisted {A, B} give 2.
        var uniqueCharacters = new System.Collections.Generic.HashSet<PlayableCharacter>();

        foreach (var characterEntry in CurrentRunTransientData.Get().characterBeatLevel)
            if (characterEntry.Value.TryGetValue(_levelData.LevelId, out var completionCount) &&
                completionCount > 0)
                uniqueCharacters.Add(characterEntry.Key);

        foreach (var characterEntry in GameplayManager.GetPlayerPersistenceStats().characterBeatLevel)
            if (characterEntry.Value.TryGetValue(_levelData.LevelId, out var completionCount) &&
                completionCount > 0)
                uniqueCharacters.Add(characterEntry.Key);

        return Mathf.Min(uniqueCharacters.Count, _targetCharacterCount);
    }

    public override int GetRequirementAsInteger()
    {
        return _targetCharacterCount;
    }

    public override void Debug_ResetProgress()
    {
        // Clears the records of every character on every level.
        GameplayManager.GetPlayerPersistenceStats().characterBeatLevel
            .Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
            return;

        // The countdown starts at the full requirement, not at the shortfall.
        var reminderOfMissingCharactersToFind = GetRequirementAsInteger();
        var playerPersistentProgressionStats = GameplayManager.GetPlayerPersistenceStats();

        // Characters are taken in PlayableCharacter enum order until the countdown reaches zero.
        foreach (PlayableCharacter character in Enum.GetValues(typeof(PlayableCharacter)))
        {
            if (reminderOfMissingCharactersToFind <= 0)
                return;

            // Any count above zero is enough for progress, so the value written here only needs to
            // be positive.
            playerPersistentProgressionStats.characterBeatLevel[character][_levelData.LevelId] =
                _targetCharacterCount;

            reminderOfMissingCharactersToFind--;
        }
    }

}
