/*
 * A ScriptableObject asset for one talent, holding its growth values, in-run level, spawn weight,
 * shop price and unlock conditions. Unlock state is cached in _isUnlocked. Initialize evaluates
 * every condition without raising an event. IsUnlocked and RefreshIsUnlocked re-evaluate until the
 * conditions pass, then raise PermanentlyUnlocked. Two text builders fill localized templates:
 * InitializeStatText writes CompendiumStatText from the per-level values.
 * GetLevelUpStatUpgradeTextInfo builds level-up rows that add the growth to current player stats
 * from GameplayManager.Services. Bought state and shop price come from persistence stats and
 * TalentDataContainer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MackySoft.SerializeReferenceExtensions;
using CalveDex.Managers;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "New Talent", menuName = "Talents/Talent")]
public class TalentData : ScriptableObject, IShopItemUnlockable, IShopItem
{
    /// <summary>
    /// IsShowInShop is the negation of this, so a talent with this set stays out of the shop.
    /// </summary>
    public bool UnlockedByDefault = true;  //unlocked by default, you only activate them by leveling up
    /// <summary>
    /// Upper bound for Level in IncrementLevel; a level-up at 5 keeps Level at 5 but still raises
    /// LeveledUp.
    /// </summary>
    public const int MAX_LEVEL = 5;

    #region #DATA
    /// <summary>
    /// Every entry must be fulfilled to unlock; an empty list counts as unlocked because All over
    /// no elements is true.
    /// </summary>
    [SerializeField] private List<ScriptableCondition> _unlockConditions;
    public TalentId talentId; // NOTE that this is not a unique ID! Multiple TalentDatas can have the same talentId!
    public string TalentName;
    public Sprite TalentIcon;
    public string ShortDescription;
    public string GrowthDescription;
    /// <summary>
    /// The per-level amount most text builders show; percentage talents store it as a fraction, so
    /// 0.05 is displayed as 5 by the "* 100" formatting.
    /// </summary>
    public float InitialGrowth;
    public float GrowthPerLevel;
    /// <summary>
    /// Second value for multi-effect talents: HP restored on level-up for ITAKEFULLCHARGE and the
    /// Power fraction for MISTFORM.
    /// </summary>
    public float GrowthPerLevel2;
    /// <summary>
    /// Cooldown fraction for MISTFORM.
    /// </summary>
    public float GrowthPerLevel3;
    /// <summary>
    /// In-run level: Initialize resets it to 0, IncrementLevel raises it up to MAX_LEVEL, and the
    /// level-up preview shows Level + 1.
    /// </summary>
    public int Level;
    /// <summary> Determines draw chancence of talents </summary>
    public int SpawnWeight;
    public float currentTotalGrowth;
    public bool HasStatus;
    public float cacheStats; //for use to cache the stat changes
    #endregion

    /// <summary>
    /// Cached unlock result; only Initialize can set it back to false.
    /// </summary>
    private bool _isUnlocked;
    [field: SerializeField] public ShopPurchaseFeedbackManager.PURCHASE_EFFECT PurchaseEffect { get; private set; }
    /// <summary>
    /// FormerlySerializedAs lets Unity load data saved under the field name
    /// "_compendiumDescription" into this field.
    /// </summary>
    [TextArea(2, 4), SerializeField, UnityEngine.Serialization.FormerlySerializedAs("_compendiumDescription")] public string _compendiumDescriptionText;
    /// <summary>
    /// Filled by InitializeStatText; talent ids without a case there keep whatever value was
    /// serialized.
    /// </summary>
    [field: TextArea(2, 4)] public string CompendiumStatText { get; private set; }

    /// <summary>
    /// Raised with the new, already clamped level.
    /// </summary>
    public event Action<int> LeveledUp;

    #region #STATUS
    /// <summary>
    /// Cleared by Initialize.
    /// </summary>
    public bool IsApplied { get; set; }
    #endregion

    #region IShopItem
    public bool IsShowInShop => !UnlockedByDefault;
    /// <summary>
    /// Keyed by talentId, which is not unique, so all TalentData assets sharing an id share one
    /// bought state.
    /// </summary>
    public bool IsBought => GameplayManager.GetPlayerPersistenceStats().GetTalentUnlockState(talentId);
    public string ShopName => TalentName;
    public string ShopDescription => ShortDescription;
    [Header("Shop Specific")] public float shopPrice = 1000;
    /// <summary>
    /// Base price times 1.15 raised to (talents bought - 1), truncated by the int cast. With
    /// shopPrice 1000: none bought gives 1000 / 1.15 ≈ 869.57, so 869; three bought gives 1000 *
    /// 1.3225 = 1322.
    /// </summary>
    public int ShopPrice => (int)(shopPrice * Mathf.Pow(1.15f, TalentDataContainer.AllTalentsBought() - 1 )); //account for eggs bought
    public Sprite ShopIcon => TalentIcon;
    #endregion
    #region IShopItemLeveled

    /// <summary>
    /// Shop level is 0 or 1 from IsBought alone, separate from the in-run Level field.
    /// </summary>
    public int CurrentLevel => IsBought ? 1 : 0;
    public int LevelLimit => 1;
    #endregion

    #region IShopItemUnlockable
    /// <summary>
    /// Unlockable only when at least one condition exists.
    /// </summary>
    public bool IsUnlockable => _unlockConditions.Count > 0;
    /// <summary>
    /// Only the first condition's description is shown; with no conditions this is an empty string
    /// instead of an index error.
    /// </summary>
    public string UnlockConditionDescription => _unlockConditions.Count == 0 ? string.Empty : _unlockConditions[0].GetDescription();
    /// <summary>
    /// Explicit interface member, so the list is reachable only through IShopItemUnlockable and
    /// typed read-only.
    /// </summary>
    IReadOnlyList<ScriptableCondition> IShopItemUnlockable.UnlockConditions => _unlockConditions;
    #endregion IShopItemUnlockable
    #region Unlocks
    /// <summary>
    /// Raised only by RefreshIsUnlocked, and only on the read that finds the conditions newly
    /// fulfilled.
    /// </summary>
    public event Action<TalentData> PermanentlyUnlocked;
    #endregion
    /// <summary>
    /// Set to true by GetLevelUpStatUpgradeTextInfo for SETYOURBOUNDARIES; Initialize does not
    /// clear it.
    /// </summary>
    public bool HasNoModifiers { get; set; }
    /// <summary>
    /// Once unlocked, the cached true is returned. Until then every read re-evaluates all
    /// conditions and may raise PermanentlyUnlocked from inside this getter.
    /// </summary>
    public bool IsUnlocked
    {
        get
        {
            if (_isUnlocked)
                return true;

            RefreshIsUnlocked();
            return _isUnlocked;
        }
    }
    /// <summary>
    /// These read only the first condition and need the list to hold at least one entry.
    /// </summary>
    public int CurrentProgressAsInteger => _unlockConditions[0].GetProgressAsInteger();
    public int RequirementAsInteger => _unlockConditions[0].GetRequirementAsInteger();

    /// <summary>
    /// Does nothing once unlocked, so PermanentlyUnlocked fires once per false-to-true change. A
    /// talent that Initialize already marked unlocked never raises it.
    /// </summary>
    public void RefreshIsUnlocked()
    {
        if (_isUnlocked)
            return;

        _isUnlocked = EvaluateUnlockConditions();
        if (_isUnlocked)
            PermanentlyUnlocked?.Invoke(this);
    }
    
    /// <summary>
    /// Always false, so TalentDataContainer.AllTalentsBought counts every bought talent.
    /// </summary>
    public bool IsDisplayAsUnlockedEvenWhenNotBought => false;
    /// <summary>
    /// Localizes each template and replaces "&lt;#&gt;" with the value formatted as 0.##, which
    /// drops trailing zeros. Percentage talents multiply by 100, so InitialGrowth 0.125 shows as
    /// "12.5". There is no default case; unlisted ids leave CompendiumStatText unchanged.
    /// </summary>
    public void InitializeStatText()
    {
        switch (talentId)
        {
            case TalentId.BELIEVEINYOURSELF:
                CompendiumStatText = "Restores <#> HP after clearing a room.".Localize().Replace("<#>", $"{InitialGrowth:0.##}");
                break;
            case TalentId.ENTOMOPHILIA:
                CompendiumStatText = "Increases bug powerup spawn chance by <#>% per level.".Localize().Replace("<#>", $"{InitialGrowth * 100:0.##}");
                break;
            case TalentId.FEAR:
                CompendiumStatText = "+<#>% chance that a spawned enemy instantly dies, leaving their XP bug.".Localize().Replace("<#>", $"{InitialGrowth * 100:0.##}");
                break;
            case TalentId.IAMENOUGH:
                CompendiumStatText = "Increases Power by <#>%.".Localize().Replace("<#>", $"{InitialGrowth * 100:0.##}");
                break;
            case TalentId.IAMGRATEFUL:
                CompendiumStatText = "Increases Projectile Speed by <#>%.".Localize().Replace("<#>", $"{InitialGrowth * 100:0.##}");
                break;
            case TalentId.IDESERVEHAPPINESS:
                CompendiumStatText = "Reduces Weapon Cooldown by <#>%.".Localize().Replace("<#>", $"{InitialGrowth * 100:0.##}");
                break;
            case TalentId.ITAKEFULLCHARGE:
                // Two placeholders need different values, so Replace alone would not work.
                // Splitting on "<" gives "+", "#>% XP bonus. Restores " and "#> HP when leveling
                // up.". Each piece's "#>" gets its own value. The localized text must keep at
                // least two "<" markers or the indexing throws.
                string full = "+<#>% XP bonus. Restores <#> HP when leveling up.".Localize();
        
                // Split by "<"
                string staticstr1 = full.Split("<")[0].Trim();
                // Joined to staticstr1 with no space, so with InitialGrowth 0.1 and
                // GrowthPerLevel2 5 the result reads "+10% XP bonus. Restores 5 HP when leveling
                // up.".
                string dynamicstr1 = full.Split("<")[1].Trim().Replace("#>", $"{(InitialGrowth * 100):0.##}");      // First #> -> dynamicstr1
                string dynamicstr2 = full.Split("<")[2].Trim().Replace("#>", $"{GrowthPerLevel2:0.##}");    // Second #> -> dynamicstr2
        
                // Build final string
                CompendiumStatText = $"{staticstr1}{dynamicstr1} {dynamicstr2}";
                break;
            case TalentId.KILLINGSPREE:
                CompendiumStatText = "Increases Critical Chance by <#>%.".Localize().Replace("<#>", $"{InitialGrowth * 100:0.##}");
                break;
            case TalentId.LOVEYOURSELF:
                CompendiumStatText = "Increases Max Health by <#>.".Localize().Replace("<#>", $"{InitialGrowth:0.##}");
                break;
            case TalentId.MISTFORM:
                // Split on '<' into four pieces, trimmed, and rejoined with single spaces. Power
                // takes GrowthPerLevel2, Cooldown GrowthPerLevel3, and seconds InitialGrowth,
                // which differs from the order of the fields. Example: 0.2, 0.1 and 2 give "Power
                // + 20%, Cooldown - 10%, and invincibility for 2s upon taking damage.".
                string description5 = "Power +<#>%, Cooldown -<#>%, and invincibility for <#>s upon taking damage.".Localize();
        
                // Split by "<"
                string left5 = description5.Split('<')[0].Trim(); // "Power +"
                string mid5 = description5.Split('<')[1].Trim().Replace("#>", $"{GrowthPerLevel2 * 100:0.##}");  // Power %
                string cooldown5 = description5.Split('<')[2].Trim().Replace("#>", $"{GrowthPerLevel3 * 100:0.##}"); // Cooldown %
                string invuln5 = description5.Split('<')[3].Trim().Replace("#>", $"{InitialGrowth:0.##}");            // Invincibility seconds
        
                // Combine
                CompendiumStatText = $"{left5} {mid5} {cooldown5} {invuln5}";
                
                break;
            case TalentId.MOONLIGHTSTEP:
                CompendiumStatText = "Invisibility upon entering a room for +<#> seconds.".Localize().Replace("<#>", $"{InitialGrowth:0.##}");
                break;
            case TalentId.PLUTOCRAT:
                CompendiumStatText = "+<#>% more Coins obtained.".Localize().Replace("<#>", $"{InitialGrowth * 100:0.##}");
                break;
            case TalentId.PROGRESSNOTPERFECTION:
                CompendiumStatText = "Increases Armor by <#>.".Localize().Replace("<#>", $"{InitialGrowth:0.##}");
                break;
            case TalentId.SETYOURBOUNDARIES:
                CompendiumStatText = "Knocks back enemies within a short distance by the same distance when the player takes damage.".Localize();
                break;
            case TalentId.SLAYER:
                CompendiumStatText = "Each attack has a <#>% chance to Doublecast.".Localize().Replace("<#>", $"{InitialGrowth * 100:0.##}");
                break;
            case TalentId.STUPEFY:
                CompendiumStatText = "Reduces enemy movement speed <#>%.".Localize().Replace("<#>", $"{InitialGrowth * 100:0.##}");
                break;
            case TalentId.VAMPSPREADING:
                CompendiumStatText = "Increases Radius by <#>%.".Localize().Replace("<#>", $"{InitialGrowth * 100:0.##}");
                break;
        }
    }

    /// <summary>
    /// Builds the level-up card rows as a label plus the resulting total, all marked Increase.
    /// tempLevel is the level after this pick. Flat-per-level talents show InitialGrowth *
    /// tempLevel, e.g. InitialGrowth 2 at Level 1 gives "= 4". Stat talents show the current
    /// non-temporary player stat plus the growth. Ids without a case throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public List<LevelUpItemStatUpgradeTextInfo> GetLevelUpStatUpgradeTextInfo()
    {
        int tempLevel = Level + 1;

        switch (talentId)
        {
            // The label concatenates the float with default formatting rather than 0.##.
            case TalentId.BELIEVEINYOURSELF:
                return new List<LevelUpItemStatUpgradeTextInfo>
                {
                    new("+" + InitialGrowth + " " + "HP".Localize(), $"= {InitialGrowth * tempLevel:0.##}",
                        LevelUpItemStatUpgradeTextInfo.ChangeType.Increase)
                };
            
            case TalentId.ENTOMOPHILIA:
                return new List<LevelUpItemStatUpgradeTextInfo>
                {
                    new("Increases bug powerup spawn chance by <#>% per level.".Localize().Replace("<#>", $"{InitialGrowth * 100:0.##}"), $"= {InitialGrowth * tempLevel * 100:0.##}%",
                        LevelUpItemStatUpgradeTextInfo.ChangeType.Increase)
                };
            
            case TalentId.FEAR:
                return new List<LevelUpItemStatUpgradeTextInfo>
                {
                    new("+<#>% chance that a spawned enemy instantly dies, leaving their XP bug.".Localize().Replace("<#>", $"{InitialGrowth * 100:0.##}"), $"= {InitialGrowth * tempLevel * 100:0.##}%",
                        LevelUpItemStatUpgradeTextInfo.ChangeType.Increase)
                };
            
            // Example: PlayerPowerNoTemporary 1.2 and InitialGrowth 0.1 give (1.2 + 0.1) * 100 =
            // "= 130%".
            case TalentId.IAMENOUGH:
                return new List<LevelUpItemStatUpgradeTextInfo>
                {
                    new("Power".Localize() + " " + "+" + (InitialGrowth * 100) + "%", $"= {(GameplayManager.Services.PlayerPowerNoTemporary + InitialGrowth) * 100:0.##}%",
                        LevelUpItemStatUpgradeTextInfo.ChangeType.Increase)
                };

            case TalentId.IAMGRATEFUL:
                // This template marks the value with a bare "#", so Replace targets "#" rather
                // than "<#>".
                return new List<LevelUpItemStatUpgradeTextInfo>
                {
                    new("Projectile Speed +#%".Localize().Replace("#", $"{InitialGrowth * 100:0.##}"), $"= {(GameplayManager.Services.PlayerProjectileSpeedNoGlobalAndNoTemporary + InitialGrowth) * 100:0.##}%",
                        LevelUpItemStatUpgradeTextInfo.ChangeType.Increase)
                };

            // Subtracting 100 shows the total as an offset, e.g. attack speed 1.1 plus 0.05 gives
            // 115 - 100 = "= 15%".
            case TalentId.IDESERVEHAPPINESS:
                return new List<LevelUpItemStatUpgradeTextInfo>
                {
                    new("Cooldown".Localize() + " " + "-" + (InitialGrowth * 100).ToString("0.##") + "%", $"= {(GameplayManager.Services.PlayerAttackSpeedNoGlobalAndNoTemporary + InitialGrowth) * 100 - 100:0.##}%",
                        LevelUpItemStatUpgradeTextInfo.ChangeType.Increase)
                };

            // Splits the sentence into two rows on ". " and the full-width "。" and "，" so
            // translations also break in two. The English text gives "+<#>% XP bonus" for XP and
            // "Restores <#> HP when leveling up." for HP. Fewer than two parts makes parts[1]
            // throw.
            case TalentId.ITAKEFULLCHARGE:
                string lvlup = "+<#>% XP bonus. Restores <#> HP when leveling up.".Localize();
        
                // Split by delimiters: ". ", "。", "，"
                string[] delimiters = new[] { ". ", "。", "，" };
                string[] parts = lvlup.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
        
                return new List<LevelUpItemStatUpgradeTextInfo>
                {
                    new(
                        parts[0].Trim().Replace("<#>", $"{InitialGrowth * 100:0.##}"), 
                        $"= {(GameplayManager.Services.PlayerExpGainNoTemporary + InitialGrowth) * 100:0.##}%",
                        LevelUpItemStatUpgradeTextInfo.ChangeType.Increase
                    ),
                    new(
                        parts[1].Trim().Replace("<#>", $"{GrowthPerLevel2:0.##}"), 
                        $"= {GameplayManager.Services.PlayerHealthRegenOnLevelUpNoTemporary + GrowthPerLevel2:0.##}",
                        LevelUpItemStatUpgradeTextInfo.ChangeType.Increase
                    )
                };


            case TalentId.KILLINGSPREE:
                return new List<LevelUpItemStatUpgradeTextInfo>
                {
                    new("Crit Chance +#%".Localize().Replace("#", $"{InitialGrowth * 100:0.##}"), $"= {(GameplayManager.Services.PlayerCriticalRateNoTemporary + InitialGrowth) * 100:0.##}%",
                        LevelUpItemStatUpgradeTextInfo.ChangeType.Increase)
                };


            // string.Format puts "+" directly after the label with no space.
            case TalentId.LOVEYOURSELF:
                return new List<LevelUpItemStatUpgradeTextInfo>
                {
                    new("Max Health".Localize() + string.Format("+{0:0.##}", InitialGrowth), $"= {GameplayManager.Services.PlayerMaxHealthNoTemporary + InitialGrowth:0.##}",
                        LevelUpItemStatUpgradeTextInfo.ChangeType.Increase)
                };


            // Splits on ", ", on the joining words " e ", " et ", " und " and on a full-width
            // comma to get three clauses. The English text splits on ", " into "Power +<#>%",
            // "Cooldown -<#>%" and "and invincibility for <#>s upon taking damage.". At least
            // three parts are required.
            case TalentId.MISTFORM:
                string result = "Power +<#>%, Cooldown -<#>%, and invincibility for <#>s upon taking damage.".Localize();
        
                // Split by commas and the joining words of each language
                string[] words = result.Split(
                    new[] { ", ", " e ", " et ", " und ", "，" }, 
                    StringSplitOptions.RemoveEmptyEntries
                );

                // Build each stat dynamically
                var stats = new List<LevelUpItemStatUpgradeTextInfo>();
                stats.Add(new(
                    $"{words[0].Trim().Replace("<#>", $"{GrowthPerLevel2 * 100:0.##}")}",
                    $"= {(GameplayManager.Services.PlayerPowerNoTemporary + GrowthPerLevel2) * 100:0.##}%",
                    LevelUpItemStatUpgradeTextInfo.ChangeType.Increase
                ));
                stats.Add(new(
                    $"{words[1].Trim().Replace("<#>", $"{GrowthPerLevel3 * 100:0.##}")}",
                    $"= {(GameplayManager.Services.PlayerAttackSpeedNoGlobalAndNoTemporary + GrowthPerLevel3) * 100 - 100:0.##}%",
                    LevelUpItemStatUpgradeTextInfo.ChangeType.Increase
                ));
                // Trim('.') strips the closing period from the last clause; the total is
                // InitialGrowth * tempLevel seconds.
                stats.Add(new(
                    $"{words[2].Trim().Trim('.').Replace("<#>", $"{InitialGrowth:0.##}")}",
                    $"= {InitialGrowth * tempLevel:0.##}s",
                    LevelUpItemStatUpgradeTextInfo.ChangeType.Increase
                ));
                return stats;


            case TalentId.MOONLIGHTSTEP:
                return new List<LevelUpItemStatUpgradeTextInfo>
                {
                    new("Invisibility upon entering a room for +<#> seconds.".Localize().Replace("<#>", $"{InitialGrowth:0.##}"), $"= {InitialGrowth * tempLevel:0.##}",
                        LevelUpItemStatUpgradeTextInfo.ChangeType.Increase)
                };


            case TalentId.PLUTOCRAT:
                return new List<LevelUpItemStatUpgradeTextInfo>
                {
                    new("+<#>% more Coins obtained.".Localize().Replace("<#>", $"{InitialGrowth * 100:0.##}"), $"= {(GameplayManager.Services.PlayerMoneyGainNoTemporary + InitialGrowth) * 100:0.##}%",
                        LevelUpItemStatUpgradeTextInfo.ChangeType.Increase)
                };
            
            case TalentId.PROGRESSNOTPERFECTION:
                return new List<LevelUpItemStatUpgradeTextInfo>
                {
                    new("Armor".Localize() + " " + "+" + InitialGrowth, $"= {GameplayManager.Services.PlayerArmorNoTemporary + InitialGrowth:0.##}",
                        LevelUpItemStatUpgradeTextInfo.ChangeType.Increase)
                };
            
            // Building the preview also flags the talent as having no stat modifiers; the result
            // text is empty.
            case TalentId.SETYOURBOUNDARIES:
                HasNoModifiers = true;
                return new List<LevelUpItemStatUpgradeTextInfo>
                {
                    new("Knocks back enemies within a short distance by the same distance when the player takes damage.".Localize(), $"", LevelUpItemStatUpgradeTextInfo.ChangeType.Increase)
                };

            case TalentId.SLAYER:
                return new List<LevelUpItemStatUpgradeTextInfo>
                {
                    new("Each attack has a <#>% chance to Doublecast.".Localize().Replace("<#>", $"{InitialGrowth * 100:0.##}"), $"= {(GameplayManager.Services.PlayerProjectileBonusChanceNoTemporary + InitialGrowth) * 100:0.##}%",
                        LevelUpItemStatUpgradeTextInfo.ChangeType.Increase)
                };
            
            case TalentId.STUPEFY:
                return new List<LevelUpItemStatUpgradeTextInfo>
                {
                    new("Reduces enemy movement speed <#>%.".Localize().Replace("<#>", $"{InitialGrowth * 100:0.##}"), $"= {(GameplayManager.Services.SlowModifiersNoTemporary + InitialGrowth) * 100:0.##}%",
                        LevelUpItemStatUpgradeTextInfo.ChangeType.Increase)
                };

            case TalentId.VAMPSPREADING:
                return new List<LevelUpItemStatUpgradeTextInfo>
                {
                    new("Increases Radius by <#>%.".Localize().Replace("<#>", $"{InitialGrowth * 100:0.##}"), $"= {(GameplayManager.Services.PlayerRadiusNoTemporary + InitialGrowth) * 100:0.##}%",
                        LevelUpItemStatUpgradeTextInfo.ChangeType.Increase)
                };
            // Every talent id reachable here needs a case, unlike InitializeStatText, which skips
            // unknown ids silently.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Resets per-run state on this asset instance and re-evaluates unlock without raising
    /// PermanentlyUnlocked.
    /// </summary>
    public void Initialize()
    {
        _isUnlocked = EvaluateUnlockConditions();
        IsApplied = false;
        Level = 0;
        currentTotalGrowth = 0;
    }

    private bool EvaluateUnlockConditions() => _unlockConditions.All(condition => condition.IsFulfilled());

    /// <summary>
    /// Only changes condition progress; _isUnlocked updates on the next IsUnlocked read or
    /// RefreshIsUnlocked call.
    /// </summary>
    public void ForceUnlocked()
    {
        foreach (ScriptableCondition unlockCondition in _unlockConditions)
            unlockCondition.Debug_SetProgressToFulfilled();
    }

    /// <summary>
    /// Clamps before raising LeveledUp, so listeners never see a level above MAX_LEVEL.
    /// </summary>
    public void IncrementLevel()
    {
        Level = Mathf.Min(Level + 1, MAX_LEVEL);
        LeveledUp?.Invoke(Level);
    }
    
    //for achievement event calls, effectively "upgrade the talent level", I would instead call PurchaseItem events but it requires us to attach ScriptableCondition_IsXXXBought onto existing talents.
    public bool TryFindUnlockItem(out TalentUnlockItemInfo talentUnlockItemInfo)
    {
        // (object) is to force cast for the "is" to work
        ScriptableCondition_IsAcquiredTalentUnlockItem condition = (object)_unlockConditions.FirstOrDefault(uc => uc is ScriptableCondition_IsAcquiredTalentUnlockItem) as ScriptableCondition_IsAcquiredTalentUnlockItem;
        // No condition of that type means no unlock item; the out value is a default struct with
        // null references and a false flag.
        if (condition == null)
        {
            talentUnlockItemInfo = default;
            return false;
        }

        // Only the first matching condition is used.
        talentUnlockItemInfo = condition.TalentUnlockItemInfo;
        return true;
    }
    
}
