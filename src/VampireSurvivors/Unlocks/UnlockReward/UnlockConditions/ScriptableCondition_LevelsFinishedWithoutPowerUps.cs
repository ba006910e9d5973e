/*
 * Tracks how many levels were finished without picking up a power-up. It reads one saved counter
 * and caps it at the requirement. Listeners attach to the saved stats' change event for that
 * counter, and both debug methods write the same counter directly.
 */
using System;
using CalveDex;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Levels Finished Without Power Ups")]
public class ScriptableCondition_LevelsFinishedWithoutPowerUps : ScriptableCondition
{
    /// <summary>
    /// Required level count, defaulting to 3; it also caps the reported progress.
    /// </summary>
    [SerializeField] private int _value = 3;
    
    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        GameplayManager.GetPlayerPersistenceStats().OnHasFinishedLevelWithoutPowerUpChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        GameplayManager.GetPlayerPersistenceStats().OnHasFinishedLevelWithoutPowerUpChanged -= subscriber;
    }

    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        // A value of 1 or less picks the singular text, which has no placeholder; larger values
        // fill "<#>" after localizing.
        return (_value <= 1) ? ("Finish a level without picking up a powerup").Localize() 
            : ("Finish <#> levels without picking up a powerup").Localize().Replace("<#>", _value.ToString());
    }

    public override int GetProgressAsInteger()
    {
        int roomFinishedWithoutPowerUp = GameplayManager.GetPlayerPersistenceStats().finishedLevelsWithoutPowerupCounter;
        // Example: a counter of 7 with _value 3 reports 3, so the progress shown never exceeds the
        // requirement.
        return Mathf.Min(roomFinishedWithoutPowerUp, _value);
    }

    public override int GetRequirementAsInteger()
    {
        return _value;
    }

    public override void Debug_ResetProgress()
    {
        GameplayManager.GetPlayerPersistenceStats().finishedLevelsWithoutPowerupCounter = 0;
    }

    public override void Debug_SetProgressToFulfilled()
    {
        GameplayManager.GetPlayerPersistenceStats().finishedLevelsWithoutPowerupCounter = GetRequirementAsInteger();
    }
}
