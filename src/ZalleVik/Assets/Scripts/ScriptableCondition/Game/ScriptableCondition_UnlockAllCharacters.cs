/*
 * Sets up a condition that is met when the number of characters flagged true in the persistent
 * characterUnlocked dictionary reaches the number of entries in CharacterDataContainer.AllData.
 * Both subscription methods are empty, so subscribers get no change notifications. Progress is
 * only read when queried. The debug helpers rebuild the whole dictionary.
 */
using System;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Unlock All Characters")]
public class ScriptableCondition_UnlockAllCharacters : ScriptableCondition
{
    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
    }
    
    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Unlock all characters.");
    }

    public override int GetProgressAsInteger()
    {
        // Only entries whose value is true are counted; IDs stored as false add nothing.
        return GameplayManager.GetPlayerPersistenceStats().characterUnlocked.Count(x => x.Value);
    }

    public override int GetRequirementAsInteger()
    {
        return CharacterDataContainer.AllData.Count;
    }

    public override void Debug_ResetProgress()
    {
        var stats = GameplayManager.GetPlayerPersistenceStats();
        // The dictionary is cleared first so that the Add calls below cannot hit an existing key.
        stats.characterUnlocked.Clear();
        foreach (var characterData in CharacterDataContainer.AllData)
            stats.characterUnlocked.Add(characterData.CharacterID, !characterData.IsUnlockable);
    }

    public override void Debug_SetProgressToFulfilled()
    {
        var stats = GameplayManager.GetPlayerPersistenceStats();
        stats.characterUnlocked.Clear();
        foreach (var characterData in CharacterDataContainer.AllData)
            stats.characterUnlocked.Add(characterData.CharacterID, true);
    }
}
