/*
 * Progress is the larger of two values: the count of rooms this run finished at 20 HP or below,
 * and the saved counter. The result is capped at _value. Listeners hook the run's room-HP change
 * event.
 */
using System;
using System.Linq;
using CalveDex;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Rooms Finished With Less Than 20 HP")]
public class ScriptableCondition_RoomsFinishedWithLessThan20Hp : ScriptableCondition
{
    /// <summary>
    /// Required room count, defaulting to 3; it also caps the progress.
    /// </summary>
    [SerializeField] private int _value = 3;
    
    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData.Get().HpFinishedInRoomsChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData.Get().HpFinishedInRoomsChanged -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        return ($"Finish <#> rooms with less than 20 HP in a single run.")
            .Localize().Replace("<#>", _value.ToString());
    }

    public override int GetProgressAsInteger()
    {
        CurrentRunTransientData currentRunTransientData = CurrentRunTransientData.Get();
        PlayerPersistentProgressionStats persistentProgressionStats = GameplayManager.GetPlayerPersistenceStats();
        // Max, not a sum. Example: 2 qualifying rooms this run and a saved 1 gives 2, not 3. The
        // test is hp <= 20, so a room finished at exactly 20 counts.
        int roomFinishedUnder20Hp = Mathf.Max(
            currentRunTransientData.hpFinishedInRooms.Count(hp => hp <= 20),
            persistentProgressionStats
                .roomsFinishedUnder20HpCounter);

        return Mathf.Min(roomFinishedUnder20Hp, _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().roomsFinishedUnder20HpCounter = 0;
    }

    public override void Debug_SetProgressToFulfilled()
    {
        // Writing the requirement into the saved counter makes the Max at least _value.
        GameplayManager.GetPlayerPersistenceStats().roomsFinishedUnder20HpCounter = GetRequirementAsInteger();
    }
}
