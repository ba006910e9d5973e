/*
 * Requires a stage to have been beaten while owning a talent at a given level. Progress is the
 * highest such talent level recorded in persisted stats, capped at _minimumLevel, and the
 * requirement is _minimumLevel itself. Updates are signalled by the run data's CharacterBeatLevel
 * event.
 */
using System;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Finish Level With Talent")]
public class ScriptableCondition_FinishLevelWithTalent : ScriptableCondition
{
    [SerializeField] private TalentData _talentData;
    /// <summary>
    /// Sets both the threshold and the choice of description. Values below 5 use the "Reach Level"
    /// wording, and 5 or more use the maxed-out wording.
    /// </summary>
    [SerializeField] private int _minimumLevel = 1;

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
        // For example, 3 gives "Reach Level 3 of X", which is not localized. A value of 5 or more
        // gives the localized "maxed out" sentence with the talent name in place of <#>.
        return _minimumLevel switch
        {
            < 5 => $"Reach Level {_minimumLevel} of {_talentData.TalentName}",
            _ => "Finish a stage with a maxed out <#>.".Localize().Replace("<#>", _talentData.TalentName)
        };
    }

    public override int GetProgressAsInteger()
    {
        return Mathf.Min(
            GameplayManager.GetPlayerPersistenceStats()
                .GetBeatenLevelWithHighestOwnedTalentLevel(_talentData.talentId),
            _minimumLevel
        );
    }

    public override int GetRequirementAsInteger()
    {
        return _minimumLevel;
    }

    public override void Debug_ResetProgress()
    {
        // Clears the stored levels of every talent.
        GameplayManager.GetPlayerPersistenceStats().stageBeatenWithHighestOwnedTalentLevel
            .Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
            return;

        // Writes the requirement directly as the stored level for this talent id, which is the
        // smallest value that passes IsFulfilled.
        GameplayManager.GetPlayerPersistenceStats()
                .stageBeatenWithHighestOwnedTalentLevel[_talentData.talentId] =
            GetRequirementAsInteger();
    }
}
