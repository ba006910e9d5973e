/*
 * Sums the saved all-time artifact total with the current run's observable count, and caps the
 * result at _value. The run counter raises a two-argument value-changed delegate, so each Action
 * subscriber is wrapped in a lambda. That wrapper is cached per subscriber, and removal detaches
 * the same instance and then forgets it.
 */
using System;
using System.Collections.Generic;
using CalveDex;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Total Artifacts Collected")]
public class ScriptableCondition_TotalArtifactsCollected : ScriptableCondition
{
    [SerializeField] private int _value = 100;
    /// <summary>
    /// Subscriber-to-wrapper map. Re-adding a subscriber reuses its cached wrapper rather than
    /// building a new lambda.
    /// </summary>
    private readonly Dictionary<Action, Observable<int>.OnValueChanged> _progressHandlers = new Dictionary<Action, Observable<int>.OnValueChanged>();

    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        if (subscriber == null) return;
        if (!_progressHandlers.TryGetValue(subscriber, out var handler))
        {
            handler = OnProgressValueChanged(subscriber);
            _progressHandlers[subscriber] = handler;
        }
        CurrentRunTransientData.Get().artifactsCollected.ValueChanged += handler;
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        // Null or unknown subscribers are ignored.
        if (subscriber == null || !_progressHandlers.TryGetValue(subscriber, out var handler)) return;
        CurrentRunTransientData.Get().artifactsCollected.ValueChanged -= handler;
        _progressHandlers.Remove(subscriber);
    }

    private Observable<int>.OnValueChanged OnProgressValueChanged(Action subscriber)
    {
        // The old and new values are dropped; subscribers only receive the notification.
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
        return ("Collect <#> artifacts").Localize().Replace("<#>", _value.ToString());
    }

    public override int GetProgressAsInteger()
    {
        int collectedInThisRun = CurrentRunTransientData.Get().artifactsCollected.Value;
        // The saved total is converted to int before being added to the run count.
        int collectedCost = (int)GameplayManager.GetPlayerPersistenceStats().totalArtifactsEverCollected;
        // Example: 90 saved plus 15 this run with _value 100 reports 100.
        return Mathf.Min(collectedInThisRun + collectedCost, _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().totalArtifactsEverCollected = 0;
    }

    public override void Debug_SetProgressToFulfilled()
    {
        GameplayManager.GetPlayerPersistenceStats().totalArtifactsEverCollected = GetRequirementAsInteger();
    }
}
