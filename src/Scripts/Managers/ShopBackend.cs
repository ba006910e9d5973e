/*
 * Applies shop purchases and refunds to GameplayManager.playerStats, picking the effect from the
 * runtime type of each ScriptableObject item. Purchase resolves the items one after another, then
 * plays one random unlock voice line and saves progression once, so a bundle gives a single voice
 * line and a single save. ResetBoughtItem undoes one item without calling SaveSystem. It covers
 * fewer types than ResolvePurchaseData, so familiar upgrades, rare bugs and costumes only reach
 * its log line.
 */
using CalveDex.Managers;
using CalveDex.Pawns;
using UnityEngine;

public class ShopBackend
{
    public ShopBackend()
    {
    }

    /// <summary>
    /// Callers can pass one item or several. With no items, nothing is resolved, but the voice line
    /// and the save still run.
    /// </summary>
    public void Purchase(params ScriptableObject[] itemData)
    {
        for(int i = 0; i < itemData.Length; i++)
        {
            ResolvePurchaseData(itemData[i]);
        }

        VoiceClip vClip;
        VoiceOverManager.Services.PlayRandomVoiceFromCategory(VoiceOverManager.CATEGORY.UNLOCK, out vClip);


        SaveSystem.SaveProgression();
    }

    public void ResetBoughtItem(ScriptableObject itemData)
    {
        if(itemData is StatUpgradeData)
        {
            GameplayManager.playerStats.RemoveStatUpgrade((itemData as StatUpgradeData).statType);
        } else if (itemData is CharacterData)
        {
            // REBECCAQ is unlocked again instead of removed, so resetting it leaves that character
            // available.
            if ((itemData as CharacterData).CharacterID != PlayableCharacter.REBECCAQ) GameplayManager.playerStats.RemoveUnlockCharacter((itemData as CharacterData).CharacterID);
            else GameplayManager.playerStats.UnlockCharacter((itemData as CharacterData).CharacterID);
        } else if(itemData is WeaponData)
        {
            WeaponId id = (itemData as WeaponData).WeaponID;
            // SHADOWCLAW and STANDARDISSUE are likewise unlocked again instead of removed.
            if (id == WeaponId.SHADOWCLAW || id == WeaponId.STANDARDISSUE) GameplayManager.playerStats.UnlockWeapon((itemData as WeaponData).WeaponID);
            else GameplayManager.playerStats.RemoveUnlockWeapon((itemData as WeaponData).WeaponID);
        
        }
        else if (itemData is CoffinData)
        {
            GameplayManager.playerStats.coffinsTotal--;
            // The count drops by one and is then clamped to 0..1. For example, 0 becomes -1 and
            // then 0, and 3 becomes 2 and then 1.
            GameplayManager.playerStats.coffinsTotal = Mathf.Clamp(GameplayManager.playerStats.coffinsTotal, 0, 1);
        } else if(itemData is LevelData)
        {
            GameplayManager.playerStats.RemoveUnlockStage((itemData as LevelData).LevelId);
        } else if (itemData is TalentData)
        {
            GameplayManager.playerStats.RemoveUnlockTalent((itemData as TalentData).talentId);
        }
        else
        {
            Debug.Log("Purchase not processed for " + itemData.name);
        }
    }

    private void ResolvePurchaseData(ScriptableObject itemData)
    {
        if(itemData is StatUpgradeData)
        {
            // Each purchase adds one level, so buying the same upgrade twice adds two.
            GameplayManager.playerStats.AddStatUpgrade((itemData as StatUpgradeData).statType, 1);
        }
        else if (itemData is CharacterData)
        {
            GameplayManager.playerStats.UnlockCharacter((itemData as CharacterData).CharacterID);
        }
        else if (itemData is WeaponData)
        {
            GameplayManager.playerStats.UnlockWeapon((itemData as WeaponData).WeaponID);
        } else if (itemData is CoffinData)
        {
            // Coffins go up by one with no upper clamp here, unlike the reset path.
            GameplayManager.playerStats.coffinsTotal+=1;
        }
        else if (itemData is LevelData)
        {
            GameplayManager.playerStats.UnlockStage((itemData as LevelData).LevelId);
        } else if (itemData is TalentData)
        {
            GameplayManager.playerStats.UnlockTalent((itemData as TalentData).talentId);
        } else if (itemData is CalveDex.Pawns.FamiliarStatUpgradeData)
        {
            GameplayManager.playerStats.AddFamiliarStatUpgrade((itemData as CalveDex.Pawns.FamiliarStatUpgradeData).StatUpgradeType, 1);
        } else if (itemData is RareBugData) 
        {
            // Rare bugs get a randomized stats ID that is recorded on the data object itself, not
            // in playerStats.
            RareBugStatsID id = (itemData as RareBugData).RandomizedRareBugStatsID();
            (itemData as RareBugData).BoughtRareBug(id);
        } else if (itemData is CostumeData) 
        {
            GameplayManager.playerStats.UnlockCostume((itemData as CostumeData).CostumeID);
        } else
        {
            // Unknown types are logged as errors here, while ResetBoughtItem only logs a plain
            // message.
            Debug.LogError("Purchase not processed for " + itemData.name);
        }
    }
}
