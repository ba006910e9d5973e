/*
 * ScriptableObject asset that holds one character's rare bug stat bonuses and also serves as that
 * character's shop item. IncreasePerBugValue raises one bonus by a fixed step and records the
 * upgrade in the persistent player stats. CappedDetector then clamps that bonus to its cap, and
 * ReachedCapped sets every bonus to its cap once CurrentLevel reaches LevelLimit. Shop purchases
 * go through BoughtRareBug, which sets PurchaseEffect first, and random rewards go through
 * ObtainRareBug; RandomizedRareBugStatsID picks the stat and rerolls past capped ones. Unlock
 * state is cached in _isUnlocked and is only re-evaluated from the serialized conditions until it
 * becomes true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using MEC;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Holds the Rare Bug stat bonuses and shop settings of a character
/// </summary>
[CreateAssetMenu(fileName = "New Rare Bug", menuName = "Rare Bug")]
public class RareBugData : ScriptableObject, IShopItemUnlockable
{
    /// <summary>
    /// Serialized bonus values live on the asset itself, and the methods below change them at
    /// runtime; ResetRareBugStats sets all nine back to 0.
    /// </summary>
    [SerializeField] private PlayableCharacter _characterId;
    [SerializeField] private float _powerBugBonus = 0f;
    [SerializeField] private float _armorBugBonus = 0f;
    [SerializeField] private float _cooldownBugBonus = 0f;
    [SerializeField] private float _movementSpeedBugBonus = 0f;
    [SerializeField] private float _critRateBugBonus = 0f;
    [SerializeField] private float _critDamageBugBonus = 0f;
    [SerializeField] private float _rangeBugBonus = 0f;
    [SerializeField] private float _radiusBugBonus = 0f;
    [SerializeField] private float _maxHealthBugBonus = 0f;
    /// <summary>
    /// Stored as a float but exposed through ShopPrice as an int, so any fractional part is
    /// dropped, e.g. 25000.9 becomes 25000.
    /// </summary>
    [SerializeField] private float _shopPrice = 25000;
    [SerializeField] private List<ScriptableCondition> _unlockConditions;
    /// <summary>
    /// Runtime-only unlock cache; it starts false and is set only by Initialize and
    /// RefreshIsUnlocked.
    /// </summary>
    private bool _isUnlocked = false;

    //Get Bonus Values
    public PlayableCharacter CharacterID => _characterId;
    public float PowerBugBonus => _powerBugBonus;
    public float ArmorBugBonus => _armorBugBonus;
    public float CooldownBugBonus => _cooldownBugBonus;
    public float MovementSpeedBugBonus => _movementSpeedBugBonus;
    public float CritRateBugBonus => _critRateBugBonus;
    public float CritDamageBugBonus => _critDamageBugBonus;
    public float RangeBugBonus => _rangeBugBonus;
    public float RadiusBugBonus => _radiusBugBonus;
    public float MaxHealthBugBonus => _maxHealthBugBonus;

    //Rare Bug Cap Bools
    public bool ReachedPowerCapped => (_powerBugBonus >= PowerBugBonusCapped);
    public bool ReachedArmorCapped => (_armorBugBonus >= ArmorBugBonusCapped);
    public bool ReachedCooldownCapped => (_cooldownBugBonus >= CooldownBugBonusCapped);
    public bool ReachedMovementCapped => (_movementSpeedBugBonus >= MovementSpeedBugBonusCapped);
    public bool ReachedCritRateCapped => (_critRateBugBonus >= CritRateBugBonusCapped);
    public bool ReachedCritDamageCapped => (_critDamageBugBonus >= CritDamageBugBonusCapped);
    public bool ReachedRangeCapped => (_rangeBugBonus >= RangeBugBonusCapped);
    public bool ReachedRadiusCapped => (_radiusBugBonus >= RadiusBugBonusCapped);
    public bool ReachedMaxHealthCapped => (_maxHealthBugBonus >= MaxHealthBugBonusCapped);

    [field: Header("Shop Settings")] 
    public RareBugStatsID StatUpgradeType { get; private set; }
    /// <summary>
    /// Written only by SetPurchaseSetEffect, so it keeps the last value set there until the next
    /// purchase changes it.
    /// </summary>
    public ShopPurchaseFeedbackManager.PURCHASE_EFFECT PurchaseEffect { get; private set; }
    [field:SerializeField] public string ShopName { get; private set; }
    [field:SerializeField] public string ShopDescription { get; private set; }
    public int ShopPrice => (int)_shopPrice;
    public bool IsShowInShop => true;
    [field:SerializeField] public Sprite ShopIcon { get; private set; }
    public bool IsBought => CurrentLevel > 0;
    /// <summary>
    /// Reads this character's level from the persistent dictionary and returns 0 when there is no
    /// entry yet, so IsBought stays false until a level is recorded.
    /// </summary>
    public int CurrentLevel => CalveDex.Managers.GameplayManager.GetPlayerPersistenceStats().characterRarebugCurrentLevel.TryGetValue(CharacterID, out var level) ? level : 0;
    public bool IsDisplayAsUnlockedEvenWhenNotBought => false;
    public bool CanReceiveRareBugs => CurrentLevel < LevelLimit;
    /// <summary>
    /// Each divisor is the step IncreasePerBugValue adds for that stat, so every quotient is the
    /// number of steps needed to reach that cap. With the default caps they are
    /// 40+50+50+40+50+40+50+50+20 = 390, and the int cast truncates the float sum.
    /// </summary>
    public int LevelLimit => (int) (PowerBugBonusCapped/0.05f + ArmorBugBonusCapped/2.0f + CooldownBugBonusCapped/0.005f + CritDamageBugBonusCapped/0.05f + CritRateBugBonusCapped/0.01f + MaxHealthBugBonusCapped/5.0f + RangeBugBonusCapped/0.005f + RadiusBugBonusCapped/0.005f + MovementSpeedBugBonusCapped / 0.025f);
    /// <summary>
    /// These caps have private setters, and nothing shown here changes them after these defaults.
    /// </summary>
    public float ArmorBugBonusCapped { get; private set; } = 100.0f;
    public float CooldownBugBonusCapped { get; private set; } = 0.25f;
    public float CritRateBugBonusCapped { get; private set; } = 0.5f;
    public float CritDamageBugBonusCapped { get; private set; } = 2.0f;
    public float RangeBugBonusCapped { get; private set; } = 0.25f;
    public float RadiusBugBonusCapped { get; private set; } = 0.25f;
    public float MaxHealthBugBonusCapped { get; private set; } = 200;
    public float PowerBugBonusCapped { get; private set; } = 2;
    public float MovementSpeedBugBonusCapped { get; private set; } = 0.5f;
    
    /// <summary>
    /// Once true, the getter returns immediately for the rest of the asset's lifetime. Until then,
    /// every read re-evaluates the conditions and may raise PermanentlyUnlocked.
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
    /// Both properties read index 0 and throw on an empty list, so check IsUnlockable before using
    /// them.
    /// </summary>
    public int CurrentProgressAsInteger => _unlockConditions[0].GetProgressAsInteger();
    public int RequirementAsInteger => _unlockConditions[0].GetRequirementAsInteger();
    public bool IsUnlockable => _unlockConditions.Count > 0;
    
    IReadOnlyList<ScriptableCondition> IShopItemUnlockable.UnlockConditions => _unlockConditions;
    /// <summary>
    /// Only the first condition supplies the description, and an empty list gives an empty string.
    /// </summary>
    public string UnlockConditionDescription
    {
        get
        {
            if (_unlockConditions.Count > 0)
                return _unlockConditions[0].GetDescription();
            
            return string.Empty;
        }
    }
    public event Action<RareBugData> PermanentlyUnlocked;

    /// <summary>
    /// Reset all Rare Bug Stats
    /// </summary>
    [ContextMenu("Reset as Stat Modifier Object")]
    public void ResetRareBugStats()
    {
        _powerBugBonus = 0;
        _armorBugBonus = 0;
        _cooldownBugBonus = 0;
        _movementSpeedBugBonus = 0;
        _critRateBugBonus = 0;
        _critDamageBugBonus = 0;
        _rangeBugBonus = 0;
        _radiusBugBonus = 0;
        _maxHealthBugBonus = 0;
    }

    /// <summary>
    /// Determine whether the rare bug is unlocked and invoke PermanentlyUnlocked event
    /// if it is unlocked for the first time.
    /// </summary>
    public void RefreshIsUnlocked()
    {
        if (_isUnlocked)
            return;
        
        // Enumerable.All returns true for an empty list, so an asset with no conditions counts as
        // unlocked on the first check.
        _isUnlocked = EvaluateUnlockConditions();
        
        // The event fires at most once, because after _isUnlocked turns true the early return
        // above skips every later call.
        if (_isUnlocked)
            PermanentlyUnlocked?.Invoke(this);
    }

    public void Initialize()
    {
        // Sets the cache without raising PermanentlyUnlocked, so conditions already met at startup
        // never trigger the event.
        _isUnlocked = EvaluateUnlockConditions();
    }

    /// <summary>
    /// Check if all the unlocks conditions is fulfilled and return the result.
    /// </summary>
    public bool EvaluateUnlockConditions() => _unlockConditions.All(condition => condition.IsFulfilled());

    /// <summary>
    /// Forcefully unlock the rare bug in case of emergencies.
    /// </summary>
    /// <remarks>
    /// This method sets all unlock conditions' progress to 100%.
    /// You can now expect IsUnlocked to return true.
    /// </remarks>
    public void ForceUnlocked()
    {
        // Only the conditions change here; the next IsUnlocked read or RefreshIsUnlocked call
        // picks up the new state and raises the event.
        foreach (var condition in _unlockConditions)
            condition.Debug_SetProgressToFulfilled();
    }

    //bugBonus Increase Calculations
    public void IncreasePerBugValue(RareBugStatsID statsID)
    {
        // A stat not listed in the switch leaves every bonus unchanged and records an increase of
        // 0.
        var bugIncreaseValue = 0f;
        switch(statsID)
        {
            case RareBugStatsID.POWER:
                _powerBugBonus += 0.05f;
                bugIncreaseValue = 0.05f;
                break;
            case RareBugStatsID.ARMOR:
                _armorBugBonus += 2.0f;
                bugIncreaseValue = 2.0f;
                break;
            case RareBugStatsID.COOLDOWN:
                _cooldownBugBonus += 0.005f;
                bugIncreaseValue = 0.005f;
                break;
            case RareBugStatsID.CRITDAMAGE:
                _critDamageBugBonus += 0.05f;
                bugIncreaseValue = 0.05f;
                break;
            case RareBugStatsID.CRITRATE:
                _critRateBugBonus += 0.01f;
                bugIncreaseValue = 0.01f;
                break;
            case RareBugStatsID.MAXHEALTH:
                _maxHealthBugBonus += 5.0f;
                bugIncreaseValue = 5.0f;
                break;
            case RareBugStatsID.MOVEMENTSPEED:
                _movementSpeedBugBonus += 0.025f;
                bugIncreaseValue = 0.025f;
                break;
            case RareBugStatsID.RANGE:
                _rangeBugBonus += 0.005f;
                bugIncreaseValue = 0.005f;
                break;
            case RareBugStatsID.RADIUS:
                _radiusBugBonus += 0.005f;
                bugIncreaseValue = 0.005f;
                break;
        }
        // The level entry goes into the same persistence dictionary that CurrentLevel reads, with
        // 1 passed for this character.
        GameplayManager.GetPlayerPersistenceStats().SetRareBugCurrentLevel(CharacterID, 1);
        // The persistent upgrade receives the step size, not the new bonus total.
        GameplayManager.GetPlayerPersistenceStats().AddRareBugLevelStatUpgrade(statsID, CharacterID, bugIncreaseValue);
    }

    //Gamble random Rare Bug stat
    public RareBugStatsID RandomizedRareBugStatsID()
    {
        // When every stat is already capped, the loop below is skipped and the first random draw
        // is returned unchecked.
        var valueChecker = CheckAllCapped();
        var randomizedStatID = RareBugStatsID.POWER;
        // The int overload of Random.Range excludes its maximum, so the draw covers indices 0 to
        // count-1. The cast assumes the enum values are numbered from 0 with no gaps.
        var rarebugStatsRandomized = Random.Range(0, Enum.GetValues(typeof(RareBugStatsID)).Length);
        randomizedStatID = (RareBugStatsID)rarebugStatsRandomized;
        while (!valueChecker)
        {
            randomizedStatID = (RareBugStatsID)rarebugStatsRandomized;
            // CappedDetector also clamps the drawn stat's bonus, so rerolling has a side effect on
            // any capped stat it hits. The loop ends because CheckAllCapped guaranteed that at
            // least one stat is uncapped.
            if (CappedDetector(randomizedStatID) == true)
            {
                rarebugStatsRandomized = Random.Range(0, Enum.GetValues(typeof(RareBugStatsID)).Length);
            }
            else
            {
                break;
            }
        }
        return randomizedStatID;
    }

    //Check if rarebug stats reached cap or not.
    public bool CappedDetector(RareBugStatsID rareBugStatsID)
    {
        // The default false covers stats not listed in the switch.
        var isCapCheck = false;
        switch (rareBugStatsID)
        {
            case RareBugStatsID.POWER:
                // When the bonus is at or past its cap, it is written back as exactly the cap,
                // removing float overshoot. For example, 40 steps of 0.05f may land slightly above
                // 2 and are stored as 2.
                isCapCheck = ReachedPowerCapped;
                if(ReachedPowerCapped == true)
                _powerBugBonus = PowerBugBonusCapped;
                break;
            case RareBugStatsID.ARMOR:
                isCapCheck = ReachedArmorCapped;
                if (ReachedArmorCapped == true)
                    _armorBugBonus = ArmorBugBonusCapped;
                break;
            case RareBugStatsID.COOLDOWN:
                isCapCheck = ReachedCooldownCapped;
                if (ReachedCooldownCapped == true)
                    _cooldownBugBonus = CooldownBugBonusCapped;
                break;
            case RareBugStatsID.CRITDAMAGE:
                isCapCheck = ReachedCritDamageCapped;
                if (ReachedCritDamageCapped == true)
                    _critDamageBugBonus = CritDamageBugBonusCapped;
                break;
            case RareBugStatsID.CRITRATE:
                isCapCheck = ReachedCritRateCapped;
                if (ReachedCritRateCapped == true)
                    _critRateBugBonus = CritRateBugBonusCapped;
                break;
            case RareBugStatsID.MAXHEALTH:
                isCapCheck = ReachedMaxHealthCapped;
                if (ReachedMaxHealthCapped == true)
                    _maxHealthBugBonus = MaxHealthBugBonusCapped;
                break;
            case RareBugStatsID.MOVEMENTSPEED:
                isCapCheck = ReachedMovementCapped;
                if (ReachedMovementCapped == true)
                    _movementSpeedBugBonus = MovementSpeedBugBonusCapped;
                break;
            case RareBugStatsID.RANGE:
                isCapCheck = ReachedRangeCapped;
                if (ReachedRangeCapped == true)
                    _rangeBugBonus = RangeBugBonusCapped;
                break;
            case RareBugStatsID.RADIUS:
                isCapCheck= ReachedRadiusCapped;
                if (ReachedRadiusCapped == true)
                    _radiusBugBonus = RadiusBugBonusCapped;
                break;
        }
        return isCapCheck;
    }

    /// <summary>
    /// Check if all of Rare Bug Stats is at cap or not.
    /// </summary>
    /// <remarks>
    /// Will return true if none of the rare bug stats is not yet at cap.
    /// Vice Versa, will return false if at least one of the rare bug stats is not yet at cap.
    /// </remarks>
    public bool CheckAllCapped()
    {
        // Returns true only when all nine flags are true, and false as soon as any stat is below
        // its cap.
        var isAllStatsEqual = new List<bool> { ReachedPowerCapped, ReachedArmorCapped, ReachedCooldownCapped, 
            ReachedCritDamageCapped, ReachedCritRateCapped, ReachedMaxHealthCapped, ReachedMovementCapped, 
            ReachedRangeCapped, ReachedRadiusCapped }.All(x => x== true);
        return isAllStatsEqual;
    }

    /// <summary>
    /// Check the notification animation when obtaining rarebug stats from shop
    /// if the stats reached the cap it will trigger the confetti else it will trigger the buying animation instead
    /// and increase the stats on the player, but before increasing the stats it will check the stats cap or not
    /// if the stats reach its cap, the playerstats value will be hardcoded to the cap value.
    /// </summary>
    public void BoughtRareBug(RareBugStatsID rareBugStatsID)
    {
        // PurchaseEffect is set before the stat changes, so feedback code sees the effect of the
        // stat just bought.
        SetPurchaseSetEffect(rareBugStatsID);
        IncreasePerBugValue(rareBugStatsID);
        CappedDetector(rareBugStatsID);
        // Reaching LevelLimit snaps every stat to its cap, even if some individual bonus is still
        // below it.
        if (!CanReceiveRareBugs)
        {
            ReachedCapped();
        }
    }

    /// <summary>
    /// Obtain rarebug stats when randomized, check the rarebug notifications, rare bug stats and its capped
    /// and will refresh the random ability.
    /// </summary>
    public void ObtainRareBug(RareBugStatsID rareBugStatsID)
    {
        // Same sequence as BoughtRareBug, except that a haptic pulse replaces the PurchaseEffect
        // update.
        InputManager.Instance.TriggerHapticFeedback(0.5f,0.5f,0.5f);
        IncreasePerBugValue(rareBugStatsID);
        CappedDetector(rareBugStatsID);
        if (!CanReceiveRareBugs)
        {
            ReachedCapped();
        }
    }

    /// <summary>
    /// When reach its cap, set the of the playerstats in Managers to the cap value.
    /// </summary>
    public void ReachedCapped()
    {
        // All local bonuses are set to their caps before being copied, so the player stats below
        // receive the cap values.
        _powerBugBonus = PowerBugBonusCapped;
        _armorBugBonus = ArmorBugBonusCapped;
        _cooldownBugBonus = CooldownBugBonusCapped;
        _critDamageBugBonus = CritDamageBugBonusCapped;
        _critRateBugBonus = CritRateBugBonusCapped;
        _maxHealthBugBonus = MaxHealthBugBonusCapped;
        _movementSpeedBugBonus = MovementSpeedBugBonusCapped;
        _rangeBugBonus = RangeBugBonusCapped;
        _radiusBugBonus = RadiusBugBonusCapped;
        // These writes go to GameplayManager.playerStats, keyed by character and then by stat, and
        // not to the persistence stats that IncreasePerBugValue updates.
        GameplayManager.playerStats.rareBugCharacterStatLevel[CharacterID][RareBugStatsID.POWER] = _powerBugBonus;
        GameplayManager.playerStats.rareBugCharacterStatLevel[CharacterID][RareBugStatsID.ARMOR] = _armorBugBonus;
        GameplayManager.playerStats.rareBugCharacterStatLevel[CharacterID][RareBugStatsID.COOLDOWN] = _cooldownBugBonus;
        GameplayManager.playerStats.rareBugCharacterStatLevel[CharacterID][RareBugStatsID.CRITDAMAGE] = _critDamageBugBonus;
        GameplayManager.playerStats.rareBugCharacterStatLevel[CharacterID][RareBugStatsID.CRITRATE] = _critRateBugBonus;
        GameplayManager.playerStats.rareBugCharacterStatLevel[CharacterID][RareBugStatsID.MAXHEALTH] = _maxHealthBugBonus;
        GameplayManager.playerStats.rareBugCharacterStatLevel[CharacterID][RareBugStatsID.MOVEMENTSPEED] = _movementSpeedBugBonus;
        GameplayManager.playerStats.rareBugCharacterStatLevel[CharacterID][RareBugStatsID.RANGE] = _rangeBugBonus;
        GameplayManager.playerStats.rareBugCharacterStatLevel[CharacterID][RareBugStatsID.RADIUS] = _radiusBugBonus;

    }

    /// <summary>
    /// Setting the purchase effect type for shoprandombugengine mono
    /// </summary>
    public void SetPurchaseSetEffect(RareBugStatsID statsID)
     {
        switch(statsID)
        {
            case RareBugStatsID.POWER:
                PurchaseEffect = ShopPurchaseFeedbackManager.PURCHASE_EFFECT.POWER;
                break;
            case RareBugStatsID.ARMOR:
                PurchaseEffect = ShopPurchaseFeedbackManager.PURCHASE_EFFECT.ARMOR;
                break;
            case RareBugStatsID.COOLDOWN:
                // COOLDOWN maps to the ATKSPD effect, and any stat not listed leaves
                // PurchaseEffect unchanged.
                PurchaseEffect = ShopPurchaseFeedbackManager.PURCHASE_EFFECT.ATKSPD;
                break;
            case RareBugStatsID.CRITDAMAGE:
                PurchaseEffect = ShopPurchaseFeedbackManager.PURCHASE_EFFECT.CRITDMG;
                break;
            case RareBugStatsID.CRITRATE:
                PurchaseEffect = ShopPurchaseFeedbackManager.PURCHASE_EFFECT.CRIT;
                break;
            case RareBugStatsID.MAXHEALTH:
                PurchaseEffect = ShopPurchaseFeedbackManager.PURCHASE_EFFECT.MAXHEALTH;
                break;
            case RareBugStatsID.MOVEMENTSPEED:
                PurchaseEffect = ShopPurchaseFeedbackManager.PURCHASE_EFFECT.MOVESPEED;
                break;
            case RareBugStatsID.RANGE:
                PurchaseEffect = ShopPurchaseFeedbackManager.PURCHASE_EFFECT.RANGE;
                break;
            case RareBugStatsID.RADIUS:
                PurchaseEffect = ShopPurchaseFeedbackManager.PURCHASE_EFFECT.RADIUS;
                break;
        }
    }
}
