/*
 * Checks the highest level the configured talent has ever reached, as recorded in persistent
 * stats, against a minimum and caps progress at that minimum. Listeners use the run data's
 * HighestOwnedTalentLevelChanged event. The debug methods clear or overwrite the persistent
 * highest-level table directly.
 */
using System;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Highest Owned Talent Level")]
public class ScriptableCondition_HighestOwnedTalentLevel : ScriptableCondition
{
    [SerializeField] private TalentData _talentData;
    [SerializeField] private int _minimumValue = 1;
    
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

    public override bool IsFulfilled() => GameplayManager.GetPlayerPersistenceStats().GetHighestOwnedTalentLevel(_talentData.talentId) >= _minimumValue;

    public override string GetDescription()
    {
        // A minimum of 5 or more switches to the max-level wording instead of naming the number.
        if (_minimumValue < 5)
        {
            return $"Reach Level {_minimumValue} of {_talentData.TalentName}";
        }
        
        return "Reach Max Level of " + _talentData.TalentName;
    }

    /// <summary>
    /// For example, a recorded level of 4 with a minimum of 3 reports 3.
    /// </summary>
    public override int GetProgressAsInteger() => Mathf.Min(GameplayManager.GetPlayerPersistenceStats().GetHighestOwnedTalentLevel(_talentData.talentId), _minimumValue);

    public override int GetRequirementAsInteger() => _minimumValue;

    public override void Debug_ResetProgress()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        // Clears the recorded highest levels for all talents.
        persistentStats.highestOwnedTalentLevel.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
        {
            return;
        }
        
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        // Sets this talent's stored highest level to exactly the minimum, only when it is not
        // already met.
        persistentStats.highestOwnedTalentLevel[_talentData.talentId] = GetRequirementAsInteger();
    }
}
