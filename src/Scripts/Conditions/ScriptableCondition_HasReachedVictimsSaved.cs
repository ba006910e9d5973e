/*
 * Checks the persistent total of victims saved against a configured target and caps the reported
 * progress at that target. Listeners hook into the run data's VictimsSavedChanged event. The debug
 * path tops up the persistent victimsSavedCounter under its own key, so that the gap between
 * progress and target is added.
 */
using System;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Has Reached Victims Saved")]
public class ScriptableCondition_HasReachedVictimsSaved : ScriptableCondition
{
    [SerializeField] private int _value;
    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData data = CurrentRunTransientData.Get();
        data.VictimsSavedChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData data = CurrentRunTransientData.Get();
        data.VictimsSavedChanged -= subscriber;
    }

    public override bool IsFulfilled() => GetProgressAsInteger() >= GetRequirementAsInteger();

    /// <summary>
    /// The placeholder &lt;#&gt; is replaced with the target after localization, so translations
    /// must keep that token for the number to appear.
    /// </summary>
    public override string GetDescription() => "Perform the Save Option at least <#> times.".Localize().Replace("<#>", _value.ToString());

    public override int GetProgressAsInteger() => Mathf.Min(GameplayManager.GetPlayerPersistenceStats().GetTotalVictimsSaved(), _value);

    public override int GetRequirementAsInteger() => _value;

    public override void Debug_ResetProgress()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        // Clears every victim's saved count, not only a debug entry.
        persistentStats.victimsSavedCounter.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
        {
            return;
        }
        
        // For example, a target of 5 with progress 3 adds 2; a repeat call adds onto any existing
        // debug entry rather than replacing it.
        int addedProgressValue = GetRequirementAsInteger() - GetProgressAsInteger();
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        
        if (!persistentStats.victimsSavedCounter.TryAdd("Debug_Victim", addedProgressValue))
        {
            persistentStats.victimsSavedCounter[key: "Debug_Victim"] += addedProgressValue;
        }
    }
}
