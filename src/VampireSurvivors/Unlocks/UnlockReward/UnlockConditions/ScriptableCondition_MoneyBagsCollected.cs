/*
 * Sums saved money bags with the current run's observable count and caps the result at _value. The
 * run counter raises a two-argument value-changed delegate, so each plain Action subscriber is
 * wrapped in a lambda. The wrapper is remembered per subscriber, which lets removal detach the
 * exact delegate instance that was attached.
 */
using System;
using System.Collections.Generic;
using CalveDex;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Money Bags Collected")]
public class ScriptableCondition_MoneyBagsCollected : ScriptableCondition
{
    [SerializeField] private int _value = 100;

    /// <summary>
    /// Maps each subscriber to its wrapper; a freshly built lambda at removal time would not match
    /// the attached one. Adding the same subscriber again overwrites the stored wrapper.
    /// </summary>
    private readonly Dictionary<Action, Observable<int>.OnValueChanged> _progressHandlers = new Dictionary<Action, Observable<int>.OnValueChanged>();

    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        if (subscriber == null) return;
        Observable<int>.OnValueChanged handler = OnProgressValueChanged(subscriber);
        _progressHandlers[subscriber] = handler;
        CurrentRunTransientData.Get().moneyBagsCollected.ValueChanged += handler;
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        // Null or never-added subscribers are ignored, so removing twice is harmless.
        if (subscriber == null || !_progressHandlers.TryGetValue(subscriber, out Observable<int>.OnValueChanged handler)) return;
        _progressHandlers.Remove(subscriber);
        CurrentRunTransientData.Get().moneyBagsCollected.ValueChanged -= handler;
    }

    private Observable<int>.OnValueChanged OnProgressValueChanged(Action subscriber)
    {
        // The old and new values are discarded; subscribers only learn that something changed and
        // must query progress themselves.
        return (_, _) =>
        {
            subscriber?.Invoke();
        };
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        return ("Collect <#> Moneybags").Localize().Replace("<#>", _value.ToString());
    }

    public override int GetProgressAsInteger()
    {
        int collectedMoneyBag = GameplayManager.GetPlayerPersistenceStats().moneyBagsCollected;
        int collectedInThisRun = CurrentRunTransientData.Get().moneyBagsCollected.Value;
        // Example: 95 saved plus 10 this run with _value 100 reports 100.
        return Mathf.Min(collectedMoneyBag + collectedInThisRun, _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().moneyBagsCollected = 0;
    }

    public override void Debug_SetProgressToFulfilled()
    {
        GameplayManager.GetPlayerPersistenceStats().moneyBagsCollected = GetRequirementAsInteger();
    }
}
