/*
 * Compares the persistent count of rare-bug unlocked items with the number of weapons plus stat
 * upgrades offered in the shop. Progress is returned uncapped, so it can exceed the requirement.
 * The subscription methods are empty, so no progress callbacks are raised.
 */
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Is Unlock Rare Bugs")]
public class ScriptableCondition_HasUnlockRareBugs : ScriptableCondition
{
    public override void AddSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override void RemoveSubscriberToOnProgressChanged(System.Action subscriber)
    {
    }

    public override bool IsFulfilled()
    {
        // For example, 8 shop weapons and 6 shop stat upgrades require 14 unlocked items.
        int maxProgress = WeaponDataContainer.TotalWeaponsOnShop + StatUpgradeDataContainer.TotalStatUpgradeInShop;
        int progress = GameplayManager.GetPlayerPersistenceStats().GetRareBugUnlockedItems();

        return progress >= maxProgress;
    }

    public override string GetDescription() => "Bought all Weapons, Stat Upgrades, and the Character".Localize();

    public override int GetProgressAsInteger()
    {
        return GameplayManager.GetPlayerPersistenceStats().GetRareBugUnlockedItems();
    }

    public override int GetRequirementAsInteger()
    {
        return WeaponDataContainer.TotalWeaponsOnShop + StatUpgradeDataContainer.TotalStatUpgradeInShop;
    }

    public override void Debug_ResetProgress()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();

        // The reset clears the unlock records together with the character rare-bug level records
        // and the stat level records.
        persistentStats.rareBugUnlock.Clear();
        persistentStats.characterRarebugCurrentLevel.Clear();
        persistentStats.rareBugCharacterStatLevel.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        PlayerPersistentProgressionStats persistentStats = GameplayManager.GetPlayerPersistenceStats();

        persistentStats.SetRareBugUnlock();
    }
}
