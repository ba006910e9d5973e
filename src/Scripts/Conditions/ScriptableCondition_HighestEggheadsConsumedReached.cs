/*
 * Tracks the most eggheads consumed in a single run by taking the larger of the persistent best
 * and the current run's live count. The run counter is an Observable<int> whose event passes two
 * arguments, so each parameterless subscriber is wrapped in an adapter. The adapter is stored per
 * subscriber, so the same delegate instance can later be detached.
 */
using System;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Highest Egghead Consumed")]
public class ScriptableCondition_HighestEggheadsConsumedReached : ScriptableCondition
{
    [SerializeField] private int _value = 10;

    /// <summary>
    /// Maps each subscriber to its wrapper; a freshly built lambda would not match the attached
    /// one, so removal would leave the handler subscribed.
    /// </summary>
    private readonly Dictionary<Action, Observable<int>.OnValueChanged> _progressHandlers = new Dictionary<Action, Observable<int>.OnValueChanged>();

    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData data = CurrentRunTransientData.Get();
        // Because the stored wrapper is reused, a repeat call attaches the same handler again.
        if (!_progressHandlers.TryGetValue(subscriber, out Observable<int>.OnValueChanged handler))
        {
            handler = OnProgressValueChanged(subscriber);
            _progressHandlers[subscriber] = handler;
        }
        data.eggheadsConsumed.ValueChanged += handler;
    }
    
    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData data = CurrentRunTransientData.Get();
        if (_progressHandlers.TryGetValue(subscriber, out Observable<int>.OnValueChanged handler))
        {
            data.eggheadsConsumed.ValueChanged -= handler;
            _progressHandlers.Remove(subscriber);
        }
    }

    /// <summary>
    /// Discards both event arguments and forwards only the notification.
    /// </summary>
    private Observable<int>.OnValueChanged OnProgressValueChanged(Action subscriber) => (_, _) => subscriber?.Invoke();

    public override bool IsFulfilled() => GetProgressAsInteger() >= GetRequirementAsInteger();

    public override string GetDescription() => "Consume <#> Eggheads within a single run".Localize().Replace("<#>", _value.ToString());

    public override int GetProgressAsInteger()
    {
        int highestProgress = (int)GameplayManager.GetPlayerPersistenceStats().highestEggheadsConsumed;
        int currentProgress = CurrentRunTransientData.Get().eggheadsConsumed.Value;
        // Not capped; for example, a best of 7 and a current count of 12 reports 12, which passes
        // a target of 10.
        return Mathf.Max(highestProgress, currentProgress);
    }

    public override int GetRequirementAsInteger() => _value;

    public override void Debug_ResetProgress()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        persistentStats.highestEggheadsConsumed = 0;
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
        {
            return;
        }
        
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        persistentStats.highestEggheadsConsumed = GetRequirementAsInteger();
    }
}
