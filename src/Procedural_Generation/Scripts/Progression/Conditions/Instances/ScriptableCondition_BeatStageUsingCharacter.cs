/*
 * Unlock condition that is met once the player's saved stats record a given level beaten with a
 * given character at least the serialized number of times. It reads only persistent stats and has
 * no live progress event. Both subscribe methods throw NotSupportedException, so callers must poll
 * IsFulfilled instead.
 */
using System;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Has Beat Level Using Character")]
public class ScriptableCondition_BeatStageUsingCharacter : ScriptableCondition
{
    [SerializeField] LevelData _levelData;
    [SerializeField] CharacterData _characterData;
    [SerializeField] int hasBeatMaxValue;   // Value is in terms of how many times you will need to beat the level as the character

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        throw new NotSupportedException();
    }
    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        throw new NotSupportedException();
    }
    public override bool IsFulfilled()
    {
        return GameplayManager.GetPlayerPersistenceStats().GetLevelHasBeatenWithCharacterWithCounter(_levelData.LevelId, _characterData.CharacterID) >= hasBeatMaxValue;
    }
    public override string GetDescription()
    {
        string description = "";
        // Only a required count of one or less gets text, and Localize is applied after the level
        // and character names are joined in. Any higher count returns an empty string.
        if (hasBeatMaxValue <= 1)
            description = ("Finish " + _levelData.LevelName + " once with " + _characterData.CharacterName + ".").Localize();
        return description;
    }
    public override int GetProgressAsInteger()
    {
        return Mathf.Min(GameplayManager.GetPlayerPersistenceStats().GetLevelHasBeatenWithCharacterWithCounter(_levelData.LevelId, _characterData.CharacterID), hasBeatMaxValue);
    }
    public override int GetRequirementAsInteger()
    {
        return hasBeatMaxValue;
    }
    public override void Debug_ResetProgress()
    {
        // Clears every level-and-character record in saved stats, not just this pair.
        GameplayManager.GetPlayerPersistenceStats().characterBeatLevel.Clear();
    }
    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled()) return;

        GameplayManager.GetPlayerPersistenceStats().SetLevelHasBeatenWithCharacter(_levelData.LevelId, _characterData.CharacterID, 1);
    }
}
