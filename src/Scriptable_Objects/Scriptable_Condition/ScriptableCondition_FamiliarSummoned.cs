/*
 * Counts Familiar summons as the saved total plus the run's observable familiarSummoned counter,
 * capped at _value. Run-data events pass two values while subscribers are plain Actions. Each
 * Action therefore gets a wrapper delegate, stored in _progressHandlers so it can be detached
 * later.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Familiar Summoned")]
public class ScriptableCondition_FamiliarSummoned : ScriptableCondition
{
    [SerializeField]
    private int _value;

    /// <summary>
    /// One wrapper per subscriber, so RemoveSubscriberToOnProgressChanged can detach the exact
    /// delegate instance.
    /// </summary>
    private readonly Dictionary<System.Action, Observable<int>.OnValueChanged> _progressHandlers =
        new Dictionary<System.Action, Observable<int>.OnValueChanged>();

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var runData = CurrentRunTransientData.Get();
        var handler = OnProgressValueChanged(subscriber);
        // A null subscriber gets an inert wrapper attached, but the wrapper is not recorded.
        if (subscriber != null)
            _progressHandlers[subscriber] = handler;
        runData.familiarSummoned.ValueChanged += handler;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var runData = CurrentRunTransientData.Get();
        // Does nothing for null subscribers or subscribers that were never added.
        if (subscriber == null || !_progressHandlers.TryGetValue(subscriber, out var handler))
            return;
        _progressHandlers.Remove(subscriber);
        runData.familiarSummoned.ValueChanged -= handler;
    }

    private Observable<int>.OnValueChanged OnProgressValueChanged(System.Action subscriber)
    {
        return (v1, v2) => { subscriber?.Invoke(); };
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        // A target of 1 uses a separate sentence with no number.
        if (_value == 1)
            return "Summon a Familiar for the first time.".Localize();
        return "Summon Familiars <#> times.".Localize().Replace("<#>", _value.ToString());
    }

    public override int GetProgressAsInteger()
    {
        var stats = GameplayManager.GetPlayerPersistenceStats();
        int fromPersistentStorage = stats.totalFamiliarSummoned;

        var runData = CurrentRunTransientData.Get();
        int fromCurrentRun = runData.familiarSummoned.Value;
        // Example: 2 saved plus 1 this run with a _value of 5 gives 3.
        return Mathf.Min(fromPersistentStorage + fromCurrentRun, _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        var stats = GameplayManager.GetPlayerPersistenceStats();
        stats.totalFamiliarSummoned = 0;
    }

    public override void Debug_SetProgressToFulfilled()
    {
        // Overwrites the saved total with the target whatever the current progress is.
        var stats = GameplayManager.GetPlayerPersistenceStats();
        stats.totalFamiliarSummoned = GetRequirementAsInteger();
    }
}
