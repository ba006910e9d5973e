/*
 * Checks the highest level the configured weapon has reached in persistent stats against a minimum
 * and caps progress at that minimum. The UnlockID field only changes the description wording, and
 * only for minimums of 10 or more. Listeners use the run data's HighestOwnedWeaponLevelChanged
 * event.
 */
using System;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Highest Owned Weapon Level")]
public class ScriptableCondition_HighestOwnedWeaponLevel : ScriptableCondition
{
    [SerializeField] private WeaponData _weaponData;
    [SerializeField] private UnlockID id;
    [SerializeField] private int _minimumValue = 1;

    private enum UnlockID
    {
        General,
        Character,
    }
    
    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData data = CurrentRunTransientData.Get();
        data.HighestOwnedWeaponLevelChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
        CurrentRunTransientData data = CurrentRunTransientData.Get();
        data.HighestOwnedWeaponLevelChanged -= subscriber;
    }
    
    public override bool IsFulfilled() => GameplayManager.GetPlayerPersistenceStats().GetHighestOwnedWeaponLevel(_weaponData.WeaponID) >= _minimumValue;

    public override string GetDescription()
    {
        // Below 10, the text names the level; from 10 up, it uses max-level wording, and the
        // Character variant asks for one max-out.
        if (_minimumValue < 10)
        {
            return $"Reach Level {_minimumValue} of {_weaponData.WeaponName}";
        }
        
        if (id == UnlockID.Character)
        {
            return "Max out the " + _weaponData.WeaponName + " weapon 1 time.";
        }
        return "Reach Max Level of " + _weaponData.WeaponName;
    }

    /// <summary>
    /// For example, a recorded level of 12 with a minimum of 10 reports 10.
    /// </summary>
    public override int GetProgressAsInteger() => Mathf.Min(GameplayManager.GetPlayerPersistenceStats().GetHighestOwnedWeaponLevel(_weaponData.WeaponID), _minimumValue);

    public override int GetRequirementAsInteger() => _minimumValue;

    public override void Debug_ResetProgress()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        // Clears the recorded levels for every weapon.
        persistentStats.highestOwnedWeaponLevel.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();
        // With no IsFulfilled guard, this writes the minimum even when the stored level is already
        // higher.
        persistentStats.highestOwnedWeaponLevel[_weaponData.WeaponID] = GetRequirementAsInteger();
    }
}
