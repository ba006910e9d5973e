/*
 * Requires every weapon in a list to have a highest owned level of at least _minimumValue in
 * persisted stats. Progress counts how many weapons already qualify, and the requirement is the
 * size of the list. IsWeaponMaxedOut applies the same test to a single weapon. Updates are
 * signalled by the run data's HighestOwnedWeaponLevelChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Need to Level up Weapons in Group")]
public class ScriptableCondition_HasHighestOwnedWeaponInList : ScriptableCondition
{
    /// <summary>
    /// Chooses the description. Only BATHEAD has text, and any other value gives an empty string.
    /// </summary>
    [SerializeField] private highestOwnedWeaponListInlockConditionID _highestOwnedWeaponListInlockConditionID;

    public enum highestOwnedWeaponListInlockConditionID
    {
        BATHEAD,
    }

    [SerializeField] private List<WeaponData> _weaponsToLevelUp;
    /// <summary>
    /// The highest owned level a weapon needs in order to count.
    /// </summary>
    [SerializeField] private int _minimumValue = 5;

    public IReadOnlyList<WeaponData> WeaponData => _weaponsToLevelUp;

    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().HighestOwnedWeaponLevelChanged += subscriber;
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
        CurrentRunTransientData.Get().HighestOwnedWeaponLevelChanged -= subscriber;
    }

    public override bool IsFulfilled()
    {
        var stats = GameplayManager.GetPlayerPersistenceStats();

        var playerWeaponStats = new List<int>();

        for (var i = 0; i < _weaponsToLevelUp.Count; i++)
            playerWeaponStats.Add(stats.GetHighestOwnedWeaponLevel(_weaponsToLevelUp[i].WeaponID));

        // All returns true on an empty list, so an empty weapon list counts as fulfilled.
        return playerWeaponStats.All(ld => ld >= _minimumValue);
    }

    public override string GetDescription()
    {
        var result = _highestOwnedWeaponListInlockConditionID switch
        {
            highestOwnedWeaponListInlockConditionID.BATHEAD =>
                $"Max out all <#> Bat Weapons once."
                    .Localize()
                    .Replace("<#>", _weaponsToLevelUp.Count.ToString()),
            _ => ""
        };

        return result;
    }

    public override int GetProgressAsInteger()
    {
        var stats = GameplayManager.GetPlayerPersistenceStats();
        var playerProgression = new List<int>();

        // For example, levels [5, 3, 6] with a minimum of 5 give progress 2 against a requirement
        // of 3.
        for (var i = 0; i < _weaponsToLevelUp.Count; i++)
            if (stats.GetHighestOwnedWeaponLevel(_weaponsToLevelUp[i].WeaponID) >= _minimumValue)
                playerProgression.Add(stats.GetHighestOwnedWeaponLevel(_weaponsToLevelUp[i].WeaponID));

        return playerProgression.Count;
    }

    public bool IsWeaponMaxedOut(WeaponData weaponData)
    {
        return GameplayManager.GetPlayerPersistenceStats().GetHighestOwnedWeaponLevel(weaponData.WeaponID) >=
               _minimumValue;
    }

    public override int GetRequirementAsInteger()
    {
        return _weaponsToLevelUp.Count;
    }

    public override void Debug_ResetProgress()
    {
        // Clears the stored levels of every weapon, not only the listed ones.
        GameplayManager.GetPlayerPersistenceStats().highestOwnedWeaponLevel.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        // Runs even when the condition is already fulfilled, and sets each listed weapon's stored
        // level to exactly _minimumValue.
        for (var i = 0; i < _weaponsToLevelUp.Count; i++)
            GameplayManager.GetPlayerPersistenceStats().highestOwnedWeaponLevel[_weaponsToLevelUp[i].WeaponID] =
                _minimumValue;
    }
}
