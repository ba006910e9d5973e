/*
 * Unlock condition that is met once weapon damage dealt, saved total plus current run, reaches the
 * integer target. Damage is a float observable, so each plain subscriber is wrapped in a lambda
 * that ignores the old and new values. The wrapper is stored per subscriber so it can be removed
 * later. Progress is truncated to an int after capping.
 */
using System;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Damage Dealt")]
public class ScriptableCondition_DamageDealt : ScriptableCondition
{
    [SerializeField] int _value;
    /// <summary>
    /// One map per asset instance, shared by every caller that subscribes through this condition.
    /// </summary>
    private readonly Dictionary<System.Action, Observable<float>.OnValueChanged> _progressHandlers = new Dictionary<System.Action, Observable<float>.OnValueChanged>();

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        var handler = OnProgressValueChanged(subscriber);
        _progressHandlers[subscriber] = handler;
        CurrentRunTransientData.Get().damageDealt.ValueChanged += handler;
    }
    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        if (_progressHandlers.TryGetValue(subscriber, out var handler))
        {
            CurrentRunTransientData.Get().damageDealt.ValueChanged -= handler;
            _progressHandlers.Remove(subscriber);
        }
    }
    private Observable<float>.OnValueChanged OnProgressValueChanged(System.Action subscriber)
    {
        return (previousValue, value) => subscriber?.Invoke();
    }
    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }
    public override string GetDescription()
    {
        return "Deal <#> total damage using weapons".Localize().Replace("<#>", _value.ToString());
    }
    public override int GetProgressAsInteger()
    {
        float sessionDamageDealt = CurrentRunTransientData.Get().damageDealt.Value;
        float totalDamageDealt = GameplayManager.GetPlayerPersistenceStats().totalDamageDealt;
        // Mathf.Min compares as floats and the cast truncates. With a target of 100, a sum of 99.7
        // gives 99, so the condition stays unfulfilled until the sum reaches 100.
        return (int)Mathf.Min(sessionDamageDealt + totalDamageDealt, _value);
    }
    public override int GetRequirementAsInteger()
    {
        return _value;
    }
    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().totalDamageDealt = 0;
    }
    public override void Debug_SetProgressToFulfilled()
    {
        // Overwrites saved damage with the target, even if the saved value was already higher.
        GameplayManager.GetPlayerPersistenceStats().totalDamageDealt = GetRequirementAsInteger();
    }
}
