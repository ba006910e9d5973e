/*
 * Requires a recorded save on every level in a configured list and measures progress as how many
 * of those levels have a persistent save flag. The enum field only selects which fixed description
 * text is shown and plays no part in the checks. Notification uses the run data's
 * VictimsSavedChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Has Save Victim on Level")]
public class ScriptableCondition_HasSaveVictimOnLevel : ScriptableCondition
{
    /// <summary>
    /// An empty list makes IsFulfilled true, because All over no items succeeds, and makes both
    /// progress and requirement 0.
    /// </summary>
    [SerializeField] private List<LevelData> RequiredLevelToAppear;
    /// <summary>
    /// Read-only view of the same serialized list for other code.
    /// </summary>
    public IReadOnlyList<LevelData> LevelData => RequiredLevelToAppear;
    [SerializeField] private SaveVictimCondID id;
    private enum SaveVictimCondID
    {
        Robert,
        LoboStronghold,
        TeddyLobo,
        SisterCharlotte
    }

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

    public override bool IsFulfilled()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        return RequiredLevelToAppear.All(ld => persistentStats.GetHasSaveVictimOnLevel(ld.LevelId));
    }

    public override string GetDescription()
    {
        // An enum value not matched here falls through to an empty description.
        return id switch
        {
            SaveVictimCondID.Robert => "Perform the save option on the first 4 levels",
            SaveVictimCondID.LoboStronghold => "Do the Save route in all other levels at least once",
            SaveVictimCondID.TeddyLobo => "Perform the save option on the Lobo Stronghold level",
            SaveVictimCondID.SisterCharlotte => "Perform the Save option on six levels total.",
            _ => ""
        };
    }

    public override int GetProgressAsInteger()
    {
        PlayerPersistentProgressionStats persistenceStats = GameplayManager.GetPlayerPersistenceStats();
        // Counts the listed levels that carry a save flag; for example, 4 listed levels with 3
        // flagged gives 3 of 4.
        return RequiredLevelToAppear.Count(ld => persistenceStats.GetHasSaveVictimOnLevel(ld.LevelId));
    }

    public override int GetRequirementAsInteger()
    {
        return RequiredLevelToAppear.Count;
    }

    public override void Debug_ResetProgress()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        // Clears save flags for all levels, including ones not in this list.
        persistentStats.hasSaveVictimOnLevel.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
        {
            return;
        }
        
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();

        // Sets the flag on every listed level, including ones already flagged.
        foreach (LevelData ld in RequiredLevelToAppear)
        {
            persistentStats.hasSaveVictimOnLevel[key: ld.LevelId] = true;
        }
    }
}
