/*
 * Sets up a condition that compares the weapons-bought count in persistent stats with
 * WeaponDataContainer.TotalWeaponsOnShop. Both subscription methods are empty, so this condition
 * raises no progress events. The debug helpers write the same flag into weaponsUnlocked for each
 * weapon whose IsShowInShop is set.
 */
using System;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Unlock All Weapons")]
public class ScriptableCondition_UnlockAllWeapons : ScriptableCondition
{
    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
    }
    
    public override bool IsFulfilled()
    {
        return GetProgressAsInteger() >= GetRequirementAsInteger();
    }

    public override string GetDescription()
    {
        return LocalizationExtensions.Localize("Unlock all weapons.");
    }

    public override int GetProgressAsInteger()
    {
        return GameplayManager.GetPlayerPersistenceStats().GetWeaponsBoughtCount();
    }

    public override int GetRequirementAsInteger()
    {
        return WeaponDataContainer.TotalWeaponsOnShop;
    }

    public override void Debug_ResetProgress()
    {
        var stats = GameplayManager.GetPlayerPersistenceStats();
        // The filter limits the loop to weapons shown in the shop. Entries for other weapons are
        // left untouched.
        foreach (var weaponData in WeaponDataContainer.AllData.Where(item => item.IsShowInShop).ToList())
        {
            // TryAdd inserts the key when it is missing. When the key already exists, TryAdd
            // returns false and the indexer overwrites the entry, so the flag ends up false either
            // way.
            if (!stats.weaponsUnlocked.TryAdd(weaponData.WeaponID, false))
                stats.weaponsUnlocked[weaponData.WeaponID] = false;
        }
    }

    public override void Debug_SetProgressToFulfilled()
    {
        var stats = GameplayManager.GetPlayerPersistenceStats();
        foreach (var weaponData in WeaponDataContainer.AllData.Where(item => item.IsShowInShop).ToList())
        {
            // Works like the reset loop, but writes true instead of false.
            if (!stats.weaponsUnlocked.TryAdd(weaponData.WeaponID, true))
                stats.weaponsUnlocked[weaponData.WeaponID] = true;
        }
    }
}
