/*
 * Sets up a condition that is met once enough distinct power-ups have been seen. The count merges
 * the power-up keys picked up in the current run with the keys in the persistent obtained counter.
 * Subscribers are attached to the run data's UniquePowerUpPickedUp event, so they hear about
 * progress changes. Progress is capped at the target.
 */
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Unique PowerUps Used")]
public class ScriptableCondition_UniquePowerUpsUsed : ScriptableCondition
{
    /// <summary>
    /// Target count of distinct power-ups. A value of 1 selects the singular description text and
    /// anything larger selects the plural.
    /// </summary>
    [SerializeField] private int _value = 3;
    
    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().UniquePowerUpPickedUp += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().UniquePowerUpPickedUp -= subscriber;
    }
    
    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize(_value > 1 ? "Use <#> unique powerups" : "Use <#> unique powerup").Replace("<#>", _value.ToString());
    }
    
    public override int GetProgressAsInteger()
    {
        // Union drops duplicate keys, so a power-up present in both sources counts once. For
        // example, run keys {A,B} and persistent keys {B,C} give 3, and Min then caps that at
        // _value.
        return Mathf.Min(CurrentRunTransientData.Get().powerUpsPickedUp.Keys.Union(GameplayManager.GetPlayerPersistenceStats().powerUpsObtainedCounter.Keys).Count(), _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        var consumableItemsStats = GameplayManager.GetPlayerPersistenceStats().powerUpsObtainedCounter;
        // Only the persistent counter is cleared; keys picked up in the current run still count
        // toward progress.
        consumableItemsStats.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        // An already fulfilled condition returns here without writing any placeholder entry.
        if (IsFulfilled())
            return;
        
        var consumableItemsStats = GameplayManager.GetPlayerPersistenceStats().powerUpsObtainedCounter;
        var difference = GetRequirementAsInteger() - GetProgressAsInteger();
        consumableItemsStats.Add("Debug_PowerUp", difference);
    }
}
