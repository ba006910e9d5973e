/*
 * Checks how many times one specific victim has been saved, read from persistent stats by the
 * victim's ID, against a minimum, and caps progress at that minimum. Listeners use the run data's
 * VictimsSavedChanged event.
 */
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Highest Save Victim")]
public class ScriptableCondition_HighestSaveVictim : ScriptableCondition
{
    [SerializeField] private VictimData _victimData;
    [SerializeField] private int _minimumValue = 1;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData data = CurrentRunTransientData.Get();
        data.VictimsSavedChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData data = CurrentRunTransientData.Get();
        data.VictimsSavedChanged -= subscriber;
    }

    public override bool IsFulfilled() => GameplayManager.GetPlayerPersistenceStats().GetVictimSavedCounter(_victimData.victimId) >= _minimumValue;

    /// <summary>
    /// The location text is fixed, so it stays the same whichever victim is configured.
    /// </summary>
    public override string GetDescription() => "Save the " + _victimData.victimName + " in St. Louis Cemetery " + _minimumValue + " times.";

    public override int GetProgressAsInteger() => Mathf.Min(GameplayManager.GetPlayerPersistenceStats().GetVictimSavedCounter(_victimData.victimId), _minimumValue);

    public override int GetRequirementAsInteger() => _minimumValue;

    public override void Debug_ResetProgress()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        // Clears the saved counts for all victims, not only this one.
        persistentStats.victimsSavedCounter.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        // The counter is keyed by the ID's string form, and the value is set to the minimum rather
        // than added to.
        persistentStats.victimsSavedCounter[_victimData.victimId.ToString()] = GetRequirementAsInteger();
    }
}
