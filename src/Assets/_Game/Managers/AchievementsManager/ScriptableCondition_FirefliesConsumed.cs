/*
 * Tracks total fireflies consumed as the persisted total plus the current run's observable
 * counter, fulfilled once the sum reaches _value. The run counter raises
 * Observable<int>.OnValueChanged with two ints rather than a plain Action. Each subscriber is
 * therefore wrapped in an adapter delegate, and the wrapper is stored so it can be detached later.
 */
using System;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Fireflies Consumed")]
public class ScriptableCondition_FirefliesConsumed : ScriptableCondition
{
    [SerializeField] private int _value = 100;

    /// <summary>
    /// Maps each subscriber to its wrapper. A newly built lambda would not match the one attached,
    /// so removal needs the stored instance.
    /// </summary>
    private readonly Dictionary<System.Action, Observable<int>.OnValueChanged> _progressHandlers =
        new Dictionary<System.Action, Observable<int>.OnValueChanged>();

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        if (subscriber == null)
            return;

        var handler = OnProgressValueChanged(subscriber);
        _progressHandlers[subscriber] = handler;
        CurrentRunTransientData.Get().firefliesConsumed.ValueChanged += handler;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        // A null subscriber, or one that was never added, is ignored.
        if (subscriber == null || !_progressHandlers.TryGetValue(subscriber, out var handler))
            return;

        _progressHandlers.Remove(subscriber);
        CurrentRunTransientData.Get().firefliesConsumed.ValueChanged -= handler;
    }


    private Observable<int>.OnValueChanged OnProgressValueChanged(System.Action subscriber)
    {
        // Both event arguments are discarded, and the subscriber is only told that something
        // changed.
        return delegate(int _, int _)
        {
            subscriber?.Invoke();
        };
    }

    public override bool IsFulfilled()
    {
        // The uncapped sum is compared here. For example, 80 persisted plus 30 in the run passes a
        // requirement of 100.
        var totalProgress = GameplayManager.GetPlayerPersistenceStats().totalFirefliesConsumed +
                            CurrentRunTransientData.Get().firefliesConsumed.Value;
        return totalProgress >= _value;
    }

    public override string GetDescription()
    {
        return $"Consume {_value} Fireflies";
    }

    public override int GetProgressAsInteger()
    {
        // The same sum is capped, so 80 plus 30 with _value 100 returns 100.
        return Mathf.Min(
            GameplayManager.GetPlayerPersistenceStats().totalFirefliesConsumed +
            CurrentRunTransientData.Get().firefliesConsumed.Value,
            _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        // Only the persisted total is zeroed. The run counter keeps its value.
        GameplayManager.GetPlayerPersistenceStats().totalFirefliesConsumed = 0;
    }

    public override void Debug_SetProgressToFulfilled()
    {
        // This runs even when the condition is already fulfilled, and sets the persisted total to
        // exactly the requirement.
        GameplayManager.GetPlayerPersistenceStats().totalFirefliesConsumed = GetRequirementAsInteger();
    }
}
