/*
 * Adds the current run's per-key power-up pickups to the saved per-key obtained counts, and caps
 * the total at _value. Listeners hook the run's pickup event. The debug fill tops up the shortfall
 * under one fixed debug key.
 */
using System;
using System.Linq;
using CalveDex;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/PowerUps Used")]
public class ScriptableCondition_PowerUpsUsed : ScriptableCondition
{
    [SerializeField] private int _value = 100;

    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData.Get().PowerUpPickedUp += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData.Get().PowerUpPickedUp -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        return ("Use <#> powerups").Localize().Replace("<#>", _value.ToString());
    }

    public override int GetProgressAsInteger()
    {
        // Sums every key's count, so progress ignores which power-up was used. An empty dictionary
        // sums to 0.
        int collectedInThisRun = CurrentRunTransientData.Get().powerUpsPickedUp.Values.Sum();
        int collectedCost = GameplayManager.GetPlayerPersistenceStats().powerUpsObtainedCounter.Values.Sum();
        // Example: 30 this run plus 60 saved with _value 100 reports 90.
        return Mathf.Min(collectedInThisRun + collectedCost, _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().powerUpsObtainedCounter.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        if (IsFulfilled())
        {
            return;
        }

        // The shortfall is positive here because the fulfilled case returned above, e.g. 100 - 60
        // = 40.
        int diff = GetRequirementAsInteger() - GetProgressAsInteger();
        // TryAdd creates the debug key with the shortfall; if the key already exists, the
        // shortfall is added to its count instead.
        if (!GameplayManager.GetPlayerPersistenceStats().powerUpsObtainedCounter.TryAdd($"Debug_PowerUp", diff))
        {
            GameplayManager.GetPlayerPersistenceStats().powerUpsObtainedCounter[$"Debug_PowerUp"] += diff;
        }
    }
}
