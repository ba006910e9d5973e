/*
 * Unlock condition that is met once damage dealt with special attacks, saved total plus current
 * run, reaches the integer target. It listens to the run's float observable through wrapper
 * lambdas, one per subscriber, kept in a map so the same delegate can be detached later. Progress
 * is the capped float sum truncated to an int.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Damage Dealt Using Special Attack")]
public class ScriptableCondition_DamageDealtUsingSpecialAttack : ScriptableCondition
{
    [SerializeField] int _value;
    readonly Dictionary<System.Action, Observable<float>.OnValueChanged> _progressHandlers = new Dictionary<System.Action, Observable<float>.OnValueChanged>();

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        Observable<float>.OnValueChanged handler = OnProgressValueChanged(subscriber);
        // Uses indexer assignment rather than Add, so storing a wrapper never throws on an
        // existing key.
        _progressHandlers[subscriber] = handler;
        CurrentRunTransientData.Get().damageDealtUsingSpecialAttack.ValueChanged += handler;
    }
    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        // A subscriber that was never added is ignored and nothing is detached.
        if (_progressHandlers.TryGetValue(subscriber, out Observable<float>.OnValueChanged handler))
        {
            CurrentRunTransientData.Get().damageDealtUsingSpecialAttack.ValueChanged -= handler;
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
        return "Deal <#> total damage using Special Attacks.".Localize().Replace("<#>", _value.ToString());
    }
    public override int GetProgressAsInteger()
    {
        float sessionDamageDealtUsingSpecialAttack = CurrentRunTransientData.Get().damageDealtUsingSpecialAttack.Value;
        float totalDamageDealtUsingSpecialAttack = GameplayManager.GetPlayerPersistenceStats().totalDamageDealtUsingSpecialAttack;
        // With a target of 500, a run total of 120.5 plus a saved 300 gives min(420.5, 500), which
        // casts to 420.
        return (int)Mathf.Min(sessionDamageDealtUsingSpecialAttack + totalDamageDealtUsingSpecialAttack, _value);
    }
    public override int GetRequirementAsInteger()
    {
        return _value;
    }
    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().totalDamageDealtUsingSpecialAttack = 0;
    }
    public override void Debug_SetProgressToFulfilled()
    {
        // Adds the whole target to the saved total without checking IsFulfilled. The cap in
        // GetProgressAsInteger still keeps reported progress at the target.
        GameplayManager.GetPlayerPersistenceStats().totalDamageDealtUsingSpecialAttack += GetRequirementAsInteger();
    }
}
