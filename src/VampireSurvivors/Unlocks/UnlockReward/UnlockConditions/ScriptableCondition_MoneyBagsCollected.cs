using System;
using CalveDex;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Money Bags Collected")]
public class ScriptableCondition_MoneyBagsCollected : ScriptableCondition
{
    [SerializeField] private int _value = 100;

    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData.Get().moneyBagsCollected.ValueChanged += OnProgressValueChanged(subscriber);
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData.Get().moneyBagsCollected.ValueChanged -= OnProgressValueChanged(subscriber);
    }

    private Observable<int>.OnValueChanged OnProgressValueChanged(Action subscriber)
    {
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
