/*
 * Tests whether the character in play matches the configured CharacterData and listens on the run
 * data's CurrentlyUsedCharacterCountChanged event. The description is empty and both debug methods
 * do nothing, so this condition has no stored progress to edit.
 */
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Is Playing Character")]
public class ScriptableCondition_IsPlayingCharacter : ScriptableCondition
{
    [SerializeField] private CharacterData _characterData;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData data = CurrentRunTransientData.Get();
        data.CurrentlyUsedCharacterCountChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData data = CurrentRunTransientData.Get();
        data.CurrentlyUsedCharacterCountChanged -= subscriber;
    }

    public override bool IsFulfilled()
    {
        // When no current character data is set, the base stats data held by the GameplayManager
        // services is compared instead.
        if (GameplayManager.CurrentCharacterData != null)
        {
            return GameplayManager.CurrentCharacterData == _characterData;
        }
        
        return GameplayManager.Services._baseStatsData == _characterData;
    }

    public override string GetDescription()
    {
        return string.Empty;
    }

    public override int GetProgressAsInteger()
    {
        // Progress compares CurrentCharacter with the asset's CharacterID, which is a different
        // source from the one IsFulfilled reads.
        return GameplayManager.CurrentCharacter != _characterData.CharacterID ? 0 : 1;
    }

    public override int GetRequirementAsInteger()
    {
        return 1;
    }

    public override void Debug_ResetProgress()
    {
    }

    public override void Debug_SetProgressToFulfilled()
    {
    }
}
