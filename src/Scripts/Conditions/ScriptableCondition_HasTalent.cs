/*
 * Checks that the configured talent is among the talents TalentsManager currently holds and that
 * the level stored on that TalentData asset meets a minimum. Progress is the asset's level capped
 * at the minimum, or 0 when the talent is not held. Notification uses the run data's
 * HighestOwnedTalentLevelChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Has Talent")]
public class ScriptableCondition_HasTalent : ScriptableCondition
{
    [SerializeField] private TalentData _talentData;
    [SerializeField] private int _minTalentLevel = 1;

    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData data = CurrentRunTransientData.Get();
        data.HighestOwnedTalentLevelChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData data = CurrentRunTransientData.Get();
        data.HighestOwnedTalentLevelChanged -= subscriber;
    }

    public override bool IsFulfilled()
    {
        IReadOnlyList<TalentData> currentTalents = TalentsManager.Services.CurrentTalents;
        return currentTalents.Contains(_talentData) && _talentData.Level >= _minTalentLevel;
    }

    public override string GetDescription() => $"Have {_talentData.TalentName} at Level {_minTalentLevel}";

    public override int GetProgressAsInteger()
    {
        IReadOnlyList<TalentData> currentTalents = TalentsManager.Services.CurrentTalents;
        // For example, a talent held at level 3 with a minimum of 2 reports 2; a talent not held
        // reports 0, whatever its level.
        return currentTalents.Contains(_talentData) ? Mathf.Min(_talentData.Level, _minTalentLevel) : 0;
    }

    public override int GetRequirementAsInteger() => _minTalentLevel;

    public override void Debug_ResetProgress()
    {
    }

    public override void Debug_SetProgressToFulfilled()
    {
        // Calls AddOrUpgradeTalent repeatedly; the MAX_LEVEL test ends the loop once the asset's
        // level reaches the cap, even if the condition is still unmet.
        while (!IsFulfilled() && _talentData.Level < TalentData.MAX_LEVEL)
        {
            TalentsManager.Services.AddOrUpgradeTalent(_talentData);
        }
    }
}
