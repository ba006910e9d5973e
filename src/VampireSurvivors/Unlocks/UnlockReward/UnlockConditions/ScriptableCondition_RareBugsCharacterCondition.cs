/*
 * Unlocks once the saved number of rare-bug unlocked items reaches the shop's total weapons plus
 * stat upgrades, and the configured character is also unlocked. Progress is that item count plus
 * one when the character is owned. It is measured against the same total plus one. No events are
 * subscribed, so this condition never notifies listeners.
 */
using System;
using CalveDex;
using CalveDex.Managers;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Condition/Is Unlock Rare Bugs With Characters")]
public class ScriptableCondition_RareBugCharacterCondition : ScriptableCondition
{
    [SerializeField] private PlayableCharacter playableCharacter;
    public override void AddSubscriberToOnProgressChanged(Action subscriber)
    {
    }

    public override void RemoveSubscriberToOnProgressChanged(Action subscriber)
    {
    }

    public override bool IsFulfilled()
    {
        // The shop total comes from two static container counts.
        int totalRarebugunlock = WeaponDataContainer.TotalWeaponsOnShop + StatUpgradeDataContainer.TotalStatUpgradeInShop;
        
        return GameplayManager.GetPlayerPersistenceStats().GetRareBugUnlockedItems() >= totalRarebugunlock
            && GameplayManager.GetPlayerPersistenceStats().GetCharacterUnlockState(playableCharacter);
    }

    public override string GetDescription()
    {
        return ($"Bought All Weapons and Stat Upgrades").Localize() + "\n " + "(Must own this character to purchase a Rare Bug.)".Localize();
    }

    public override int GetProgressAsInteger()
    {
        int total = 0;
        // Ownership adds one step. Example: 10 weapons plus 5 upgrades, with 15 bought and the
        // character owned, gives 16 against a requirement of 16.
        if (GameplayManager.GetPlayerPersistenceStats().GetCharacterUnlockState(playableCharacter))
        {
            total += 1;
        }
        else
        {
            total = 0;
        }
        
        return GameplayManager.GetPlayerPersistenceStats().GetRareBugUnlockedItems() + total;
    }

    public override int GetRequirementAsInteger()
    {
        return WeaponDataContainer.TotalWeaponsOnShop + StatUpgradeDataContainer.TotalStatUpgradeInShop + 1;
    }

    public override void Debug_ResetProgress()
    {
        // Clears both the unlock records and every character's rare-bug level.
        GameplayManager.GetPlayerPersistenceStats().rareBugUnlock.Clear();
        GameplayManager.GetPlayerPersistenceStats().characterRarebugCurrentLevel.Clear();
    }

    public override void Debug_SetProgressToFulfilled()
    {
        GameplayManager.GetPlayerPersistenceStats().SetRareBugUnlock();
    }
}
