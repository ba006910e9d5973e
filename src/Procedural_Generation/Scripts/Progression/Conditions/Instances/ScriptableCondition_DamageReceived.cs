/*
 * Unlock condition that is met once damage received, saved total plus current run, reaches the
 * target. The target is a float here: the requirement is its truncated int, while the cap and the
 * description use the raw float. The run's float observable reaches plain subscribers through
 * wrapper lambdas stored per subscriber so they can be removed later.
 */
using CalveDex.Managers;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Damage Received")]
public class ScriptableCondition_DamageReceived : ScriptableCondition
{
    [SerializeField] float _value;

    private readonly Dictionary<System.Action, Observable<float>.OnValueChanged> _subscriberHandlers = new Dictionary<System.Action, Observable<float>.OnValueChanged>();

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        Observable<float>.OnValueChanged handler = OnProgressValueChanged(subscriber);
        _subscriberHandlers[subscriber] = handler;
        CurrentRunTransientData.Get().damageReceived.ValueChanged += handler;
    }
    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        // Null subscribers are skipped before the lookup, since TryGetValue throws on a null key.
        if (subscriber != null && _subscriberHandlers.TryGetValue(subscriber, out Observable<float>.OnValueChanged handler))
        {
            CurrentRunTransientData.Get().damageReceived.ValueChanged -= handler;
            _subscriberHandlers.Remove(subscriber);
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
        // Prints the raw float, so a target of 50.5 shows as 50.5 even though 50 meets the
        // requirement.
        return "Receive <#> total damage.".Localize().Replace("<#>", _value.ToString());
    }
    public override int GetProgressAsInteger()
    {
        float sessionDamageReceived = CurrentRunTransientData.Get().damageReceived.Value;
        float totalDamageReceived = GameplayManager.GetPlayerPersistenceStats().totalDamageReceived;
        // With a target of 50.5, a sum of 50.2 stays 50.2 after the cap and truncates to 50, which
        // already meets the requirement of (int)50.5 = 50.
        return (int)Mathf.Min(sessionDamageReceived + totalDamageReceived, _value);
    }
    public override int GetRequirementAsInteger()
    {
        return (int)_value;
    }
    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().totalDamageReceived = 0;
    }
    public override void Debug_SetProgressToFulfilled()
    {
        GameplayManager.GetPlayerPersistenceStats().totalDamageReceived = GetRequirementAsInteger();
    }
}
