/*
 * Unlock condition that is met once completed challenge rooms, saved total plus current run, reach
 * the serialized target. The run counter's change event reaches plain subscribers through wrapper
 * lambdas stored per subscriber, so removal can detach the same wrapper that was attached. The
 * debug helper writes the target into saved stats without first checking IsFulfilled, so it
 * overwrites any higher saved count.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Challenge Room Completed")]
public class ScriptableCondition_ChallengeRoomCompleted : ScriptableCondition
{
    /// <summary>
    /// Has no inline default, so an asset left at zero counts as fulfilled at once, because 0 &gt;=
    /// 0.
    /// </summary>
    [SerializeField] int _value;

    private readonly Dictionary<System.Action, Observable<int>.OnValueChanged> _handlers = new Dictionary<System.Action, Observable<int>.OnValueChanged>();

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        Observable<int>.OnValueChanged handler = OnProgressValueChanged(subscriber);
        _handlers[subscriber] = handler;
        CurrentRunTransientData.Get().challengeRoomsCompleted.ValueChanged += handler;
    }
    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        // The null check comes first because Dictionary.TryGetValue throws on a null key.
        if (subscriber != null && _handlers.TryGetValue(subscriber, out Observable<int>.OnValueChanged handler))
        {
            CurrentRunTransientData.Get().challengeRoomsCompleted.ValueChanged -= handler;
            _handlers.Remove(subscriber);
        }
    }
    private Observable<int>.OnValueChanged OnProgressValueChanged(System.Action subscriber)
    {
        return (previousValue, value) => subscriber?.Invoke();
    }
    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }
    public override string GetDescription()
    {
        return "Complete <#> challenge rooms.".Localize().Replace("<#>", _value.ToString());
    }
    public override int GetProgressAsInteger()
    {
        int totalChallengeRoomCompleted = GameplayManager.GetPlayerPersistenceStats().totalChallengeRoomsCompleted;
        int sessionChallengeRoomCompleted = CurrentRunTransientData.Get().challengeRoomsCompleted.Value;
        // The sum is capped at the target, so with a target of 5, a saved 4 plus a run 3 reads 5,
        // not 7.
        return Mathf.Min(totalChallengeRoomCompleted + sessionChallengeRoomCompleted, _value);
    }
    public override int GetRequirementAsInteger()
    {
        return _value;
    }
    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().totalChallengeRoomsCompleted = 0;
    }
    public override void Debug_SetProgressToFulfilled()
    {
        GameplayManager.GetPlayerPersistenceStats().totalChallengeRoomsCompleted = GetRequirementAsInteger();
    }
}
