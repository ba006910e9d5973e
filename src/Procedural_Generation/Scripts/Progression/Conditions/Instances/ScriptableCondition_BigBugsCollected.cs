/*
 * Unlock condition that is met once big bugs eaten in the current run plus the saved lifetime
 * total reach the serialized target. The run's counter is an observable whose change event passes
 * old and new values. Each plain subscriber is therefore wrapped in a lambda that drops those
 * arguments, and the wrapper is stored per subscriber so the same delegate can later be detached.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Scriptable Condition/Big Bugs Collected")]
public class ScriptableCondition_BigBugsCollected : ScriptableCondition
{
    [SerializeField] int _value = 100;

    /// <summary>
    /// Keeps the exact wrapper for each subscriber. A freshly made lambda would not equal the
    /// attached one, so without this map removal would detach nothing.
    /// </summary>
    private readonly Dictionary<System.Action, Observable<int>.OnValueChanged> _progressHandlers = new Dictionary<System.Action, Observable<int>.OnValueChanged>();

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var handler = OnProgressValueChanged(subscriber);
        _progressHandlers[subscriber] = handler;
        CurrentRunTransientData.Get().bigExpBugsEaten.ValueChanged += handler;
    }
    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        // Removing a subscriber that was never added does nothing.
        if (_progressHandlers.TryGetValue(subscriber, out var handler))
        {
            CurrentRunTransientData.Get().bigExpBugsEaten.ValueChanged -= handler;
            _progressHandlers.Remove(subscriber);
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
        return "Collect a total of <#> Big Bugs".Localize().Replace("<#>", _value.ToString());
    }
    public override int GetProgressAsInteger()
    {
        int sessionBigBugsCollectedCount = CurrentRunTransientData.Get().bigExpBugsEaten.Value;
        int totalBigBugsCollectedCount = GameplayManager.GetPlayerPersistenceStats().totalBigExpBugsCollected;
        return Mathf.Min(sessionBigBugsCollectedCount + totalBigBugsCollectedCount, _value);
    }
    public override int GetRequirementAsInteger()
    {
        return _value;
    }
    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().totalBigExpBugsCollected = 0;
    }
    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled()) return;

        // Writing the target into saved stats is enough on its own, since run progress only adds
        // on top and the result is capped.
        GameplayManager.GetPlayerPersistenceStats().totalBigExpBugsCollected = GetRequirementAsInteger();
    }
}
