/*
 * Sets up a condition built from a list of character-and-win-count requirements. It is fulfilled
 * only when each listed character's levels-beaten total reaches its own winCount. Progress adds up
 * each character's count capped at its target, so surplus wins on one character cannot make up for
 * another. The requirement is the sum of all targets. Both subscription methods are empty.
 */
using System;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Has Won Run Using Specific Characters")]
public class ScriptableCondition_WinRunUsingSpecificCharacters : ScriptableCondition
{
    /// <summary>
    /// Pairs a character with the number of levels that must be beaten using it.
    /// </summary>
    [Serializable]
    public struct CharacterWinRequirement
    {
        public PlayableCharacter character;
        public int winCount;
    }
    
    [SerializeField]
    private CharacterWinRequirement[] _characterWinRequirements;

    /// <summary>
    /// Returns the serialized array as a read-only collection for callers that list each
    /// requirement. IsCharacterRunFulfilled can then check entries one at a time.
    /// </summary>
    public IReadOnlyCollection<CharacterWinRequirement> CharacterWinData => _characterWinRequirements;
    
    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
    }
    
    public override bool IsFulfilled()
    {
        // If the array is empty, the loop does not run and the condition counts as fulfilled.
        foreach (var characterData in _characterWinRequirements)
        {
            if (characterData.winCount > GameplayManager.GetPlayerPersistenceStats().GetTotalLevelsBeatenWithCharacter(characterData.character))
                return false;
        }

        return true;
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Finish any stage once per character using Mina, Remy, Richard the Werelobo, Maestro, and Red Death.");
    }

    public override int GetProgressAsInteger()
    {
        var progress = 0;
        var requirement = 0;
        
        var persistentStat = GameplayManager.GetPlayerPersistenceStats();
        foreach (var characterData in _characterWinRequirements)
        {
            // Worked example: requirements A:1 and B:1, with A beaten 3 times and B never.
            // Progress is 1 against a requirement of 2, so A's extra wins do not count.
            progress += Mathf.Min(persistentStat.GetTotalLevelsBeatenWithCharacter(characterData.character), characterData.winCount);
            requirement += characterData.winCount;
        }

        return Mathf.Min(progress, requirement);
    }

    public override int GetRequirementAsInteger()
    {
        var requirement = 0;
        
        foreach (var characterData in _characterWinRequirements)
        {
            requirement += characterData.winCount;
        }

        return requirement;
    }

    /// <summary>
    /// Uses the same comparison as IsFulfilled, but for a single requirement entry.
    /// </summary>
    public bool IsCharacterRunFulfilled(CharacterWinRequirement _character)
    {
        return GameplayManager.GetPlayerPersistenceStats().GetTotalLevelsBeatenWithCharacter(_character.character) >= _character.winCount;
    }
    
    public override void Debug_ResetProgress()
    {
        // This clears beat-level records for all characters, not just the ones listed here.
        GameplayManager.GetPlayerPersistenceStats().characterBeatLevel.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        // Once the condition is fulfilled, this returns early and the stored counts stay as they
        // are.
        if (IsFulfilled())
            return;
        
        foreach (var characterData in _characterWinRequirements)
        {
            // Each listed character's count is set to exactly its target. This can lower a
            // character that was already above its target. If a character appears twice in the
            // list, the later entry's value is the one kept.
            GameplayManager.GetPlayerPersistenceStats().SetTotalLevelsBeatenWithCharacter(characterData.character, characterData.winCount);
        }
    }
}
