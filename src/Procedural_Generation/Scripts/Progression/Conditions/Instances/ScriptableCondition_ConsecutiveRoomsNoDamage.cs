/*
 * Unlock condition that is met once the longest streak of rooms cleared without damage reaches the
 * serialized target. Unlike the counting conditions, it takes the better of the run's streak and
 * the saved record rather than their sum. It listens to the run data's streak-changed event
 * directly.
 */
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Consecutive Rooms No Damage")]
public class ScriptableCondition_ConsecutiveRoomsNoDamage : ScriptableCondition
{
    [SerializeField] int _value = 100;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().HighestRoomsClearedConsecutivelyWithoutDamageChanged += subscriber;
    }
    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().HighestRoomsClearedConsecutivelyWithoutDamageChanged -= subscriber;
    }
    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }
    public override string GetDescription()
    {
        return "Finish <#> consecutive rooms without being damaged".Localize().Replace("<#>", _value.ToString());
    }
    public override int GetProgressAsInteger()
    {
        int sessionRoomsClearedCount = CurrentRunTransientData.Get().highestRoomsClearedConsecutivelyWithoutDamage;
        int totalRoomsClearedCount = GameplayManager.GetPlayerPersistenceStats().highestRoomsClearedConsecutivelyWithoutDamage;
        // Streaks do not add across runs: a run streak of 4 and a saved streak of 6 give 6, which
        // a target of 5 caps to 5.
        return Mathf.Min(Mathf.Max(sessionRoomsClearedCount, totalRoomsClearedCount), _value);
    }
    public override int GetRequirementAsInteger()
    {
        return _value;
    }
    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().highestRoomsClearedConsecutivelyWithoutDamage = 0;
    }
    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled()) return;

        // Raising the saved record to the target fulfils the condition whatever the run streak is.
        GameplayManager.GetPlayerPersistenceStats().highestRoomsClearedConsecutivelyWithoutDamage = GetRequirementAsInteger();
    }
}
