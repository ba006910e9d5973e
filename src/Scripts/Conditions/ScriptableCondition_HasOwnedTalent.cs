/*
 * Reports whether the configured talent has ever been owned, read from the persistent stats as a
 * 0-or-1 progress value against a requirement of 1. Change notifications come through the run
 * data's HighestOwnedTalentLevelChanged event, while the fulfilled check reads the persistent
 * owned record for the talent's ID.
 */
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Has Owned Talent")]
public class ScriptableCondition_HasOwnedTalent : ScriptableCondition
{
    [SerializeField] private TalentData _talentData;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData data = CurrentRunTransientData.Get();
        data.HighestOwnedTalentLevelChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData data = CurrentRunTransientData.Get();
        data.HighestOwnedTalentLevelChanged -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GameplayManager.GetPlayerPersistenceStats().GetTalentHasOwned(_talentData.talentId);
    }

    public override string GetDescription() => "Add " + _talentData.TalentName + " for the first time";

    public override int GetProgressAsInteger()
    {
        return GameplayManager.GetPlayerPersistenceStats().GetTalentHasOwned(_talentData.talentId) ? 1 : 0;
    }

    public override int GetRequirementAsInteger() => 1;

    public override void Debug_ResetProgress()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        // Clears the owned flag for every talent, not only this one.
        persistentStats.hasOwnedTalent.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        PlayerPersistentProgressionStats  persistentStats = GameplayManager.GetPlayerPersistenceStats();
        // Sets this talent's flag to true directly, without first checking IsFulfilled.
        persistentStats.hasOwnedTalent[_talentData.talentId] = true;
    }
}
