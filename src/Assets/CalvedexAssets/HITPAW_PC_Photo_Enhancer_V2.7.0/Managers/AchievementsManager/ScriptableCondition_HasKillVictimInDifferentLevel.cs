/*
 * Counts the distinct keys that have a positive doomed-victim count, merging the current run's
 * transient tally with the persisted player tally, and compares that number with the serialized
 * requirement. Progress listeners are attached to the run data's VictimsDoomedChanged event, so a
 * subscriber has to be removed through the same CurrentRunTransientData instance it was added to.
 * Progress is capped at the requirement, so displayed values never go past it.
 */
using System;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Has Kill Victim On Different Level")]
public class ScriptableCondition_HasKillVictimInDifferentLevel : ScriptableCondition
{
    [SerializeField] private int _value;
    /// <summary>
    /// Only GetDescription reads this text, and nothing in the code keeps it equal to _value, so
    /// the asset has to set both to match.
    /// </summary>
    [SerializeField] private string _valueAsString;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().VictimsDoomedChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().VictimsDoomedChanged -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        return $"Perform the Kill option on <#> levels total."
            .Localize()
            .Replace("<#>", _valueAsString);
    }

    public override int GetProgressAsInteger()
    {
        // A set is used so that a key found in both the run tally and the persisted tally counts
        // once. For example, run {A:1} and persisted {A:2, B:1} give 2.
        var uniqueLevels = new System.Collections.Generic.HashSet<string>();

        foreach (var kvp in CurrentRunTransientData.Get().victimsDoomed)
            if (kvp.Value > 0)
                uniqueLevels.Add(kvp.Key);

        foreach (var kvp in GameplayManager.GetPlayerPersistenceStats().victimsDoomedCounter)
            if (kvp.Value > 0)
                uniqueLevels.Add(kvp.Key);

        // The cap keeps progress at or below the requirement. For example, 7 unique keys with
        // _value 5 returns 5.
        return Mathf.Min(uniqueLevels.Count, _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        // Only the persisted counter is cleared, so this run's tally still counts until the run
        // data is replaced.
        GameplayManager.GetPlayerPersistenceStats().victimsDoomedCounter.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
            return;

        // The countdown starts at the full requirement and ignores progress already made.
        var remainingToFulfill = GetRequirementAsInteger();
        var playerPersistenceStats = GameplayManager.GetPlayerPersistenceStats();

        // Keys are the VictimId names in enum order, one entry with count 1 each, until the
        // countdown reaches zero.
        foreach (VictimId victimId in Enum.GetValues(typeof(VictimId)))
        {
            if (remainingToFulfill <= 0)
                return;

            playerPersistenceStats.victimsDoomedCounter.Add(victimId.ToString(), 1);
            remainingToFulfill--;
        }
    }
}
