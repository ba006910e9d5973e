/*
 * Holds a weapon's authored settings and tracks its progress within a run in fields of this
 * object. Levels climb one step at a time, and each step from 2 to 10 applies that level's
 * modifier list to the shared Modifiers object. Evolving applies one more list, while going down a
 * level or calling Initialize clears everything back to level 0. Unlock state is cached in one
 * field: Initialize re-evaluates the conditions, and IsUnlocked and RefreshIsUnlocked only ever
 * turn it from false to true, raising PermanentlyUnlocked when they do. The shop members read
 * bought state from the player's persistence stats, and the level-up texts are rebuilt from the
 * modifier lists on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Weapons;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// A weapon: its base stats (read by <see cref="Weapon"/>, which adds the <see cref="Modifiers"/> and the player's stats),
/// the stat modifiers each level and the crown evolution add, its prefab, icon, texts, shop and unlock settings,
/// and its state in the current run (level, evolved).
/// </summary>
[CreateAssetMenu(fileName = "New Weapon", menuName = "Weapons/Weapon Data")]
public class WeaponData : ScriptableObject, IShopItemUnlockable
{
    /// <summary>
    /// Highest level with its own modifier list; SetLevel does not stop at it, and levels above it
    /// add no modifiers.
    /// </summary>
    public const int MAX_LEVEL = 10;

    #region Identity

    [Header("Identity")]
    [SerializeField] private WeaponId _weaponId;
    [SerializeField] private string _weaponName;
    [SerializeField] private Sprite _weaponIcon;
    [SerializeField, TextArea(2, 4)] private string _inGameDescriptionText;
    /// <summary>
    /// Public, so Unity serializes it without SerializeField; there is no property for it, and
    /// other code reads the field directly.
    /// </summary>
    [TextArea(2, 4)] public string _compendiumDescriptionText;
    [SerializeField] private Weapon _weaponPrefab;
    [SerializeField] private WeaponRange _weaponRange;
    [SerializeField] private UniqueWeaponIdentifier _uniqueWeaponIdentifier;
    [SerializeField, Tooltip("Weighs how often the weapon is offered on level up")] private float _spawnWeight = 1f;
    [SerializeField] private bool _canBeDestroyed;
    [SerializeField, Tooltip("Reach checked by the enemy colliders that destroy weapons")] private float _range;

    #endregion

    #region Evolution

    /// <summary>
    /// Evolve checks neither of these two flags; they are only exposed as properties here.
    /// </summary>
    [Header("Evolution")]
    [SerializeField, Tooltip("This weapon is the result of an evolution")] private bool _isEvolveWeapon;
    [SerializeField, Tooltip("At max level, a crown evolves this weapon")] private bool _canBeEvolved;
    [SerializeField] private EvolutionData _evolutionData;

    #endregion

    #region Base Stats

    /// <summary>
    /// Nothing in this class writes the base stats after load; level-ups and evolution change only
    /// Modifiers.
    /// </summary>
    [Header("Damage")]
    [SerializeField] private float _damage;
    [SerializeField] private float _damageSecondary;
    [SerializeField] private float _damageTertiary;
    [SerializeField] private float _critChance;
    [SerializeField] private float _critChanceSecondary;
    [SerializeField] private float _critChanceTertiary;
    [SerializeField] private float _critDamagePercent;
    [SerializeField] private float _stunChance;
    [SerializeField] private float _stunDuration;
    [SerializeField] private float _takeContactDamageMultiplier;
    [SerializeField] private float _takeProjectileDamageMultiplier;
    [SerializeField] private bool _isAddEnemiesHitCountToDamage;
    [SerializeField] private bool _isMultiplyEnemiesHitCountToDamage;
    [SerializeField] private float _bonusDamageMultiplierFromEnemiesDamagedCount;
    [SerializeField] private float _maxBonusDamageFromEnemiesDamagedCount;

    [Header("Projectiles")]
    [SerializeField] private int _projectileCount;
    [SerializeField] private float _projectileSpeed;
    [SerializeField] private float _projectileSpeedSecondary;
    [SerializeField] private float _projectileSpeedTertiary;
    [SerializeField] private int _projectileBounceCount;
    [SerializeField] private float _extraProjectileChance;
    [SerializeField] private int _pierce;
    [SerializeField] private float _movementSpeed;

    [Header("Timing")]
    [SerializeField] private float _rechargeTime;
    [SerializeField] private float _hitTimer;
    [SerializeField] private float _hitTimerSecondary;
    [SerializeField] private float _hitTimerTertiary;
    [SerializeField] private float _duration;
    [SerializeField] private float _durationSecondary;
    [SerializeField] private float _durationTertiary;
    [SerializeField] private bool _isDurationAffectedByProjectileSpeed;
    [SerializeField] private bool _isDurationSecondaryAffectedByProjectileSpeedSecondary;
    [SerializeField] private bool _isDurationTertiaryAffectedByProjectileSpeedTertiary;

    [Header("Area")]
    [SerializeField] private float _radius;
    [SerializeField] private float _radiusSecondary;
    [SerializeField] private float _radiusTertiary;
    [SerializeField] private float _arcDegrees;
    [SerializeField] private float _arcDegreesSecondary;
    [SerializeField] private float _arcDegreesTertiary;

    [Header("Knockback")]
    [SerializeField] private float _knockbackForce;
    [SerializeField] private float _knockbackForceSecondary;
    [SerializeField] private float _knockbackForceTertiary;
    [SerializeField] private float _knockbackDuration;
    [SerializeField] private float _knockbackChance;

    #endregion

    #region Level Modifiers

    /// <summary>
    /// GetModifiersOfLevel picks from these lists. Level 1 has no list, so taking the weapon at
    /// level 1 adds nothing beyond the base stats.
    /// </summary>
    [Header("Level Modifiers")]
    [SerializeField] private List<WeaponDataModifier> _level2Modifiers = new();
    [SerializeField] private List<WeaponDataModifier> _level3Modifiers = new();
    [SerializeField] private List<WeaponDataModifier> _level4Modifiers = new();
    [SerializeField] private List<WeaponDataModifier> _level5Modifiers = new();
    [SerializeField] private List<WeaponDataModifier> _level6Modifiers = new();
    [SerializeField] private List<WeaponDataModifier> _level7Modifiers = new();
    [SerializeField] private List<WeaponDataModifier> _level8Modifiers = new();
    [SerializeField] private List<WeaponDataModifier> _level9Modifiers = new();
    [SerializeField] private List<WeaponDataModifier> _level10Modifiers = new();
    [SerializeField, Tooltip("Applied when a crown evolves the weapon")] private List<WeaponDataModifier> _evolutionModifiers = new();

    #endregion

    #region Compendium

    /// <summary>
    /// The compendium values stand on their own: nothing here derives them from the base stats, so
    /// changing a base stat leaves them as they are.
    /// </summary>
    [Header("Compendium")]
    [SerializeField] private float _compendiumDamage;
    [SerializeField] private float _compendiumCritRate;
    [SerializeField, Tooltip("Negative when the weapon has no effect radius")] private float _compendiumEffectRadius = -1f;
    [SerializeField] private float _compendiumSpeed;
    [SerializeField] private bool _hasWeaponCooldown = true;

    #endregion

    #region Shop

    [Header("Shop")]
    public bool _unlockedByDefault;
    [SerializeField] private float _shopPrice = 1000;
    /// <summary>
    /// An empty list counts as unlocked, because All over no conditions is true; IsUnlockable is
    /// then false.
    /// </summary>
    [SerializeField] private List<ScriptableCondition> _unlockConditions = new();
    [field: SerializeField] public ShopPurchaseFeedbackManager.PURCHASE_EFFECT PurchaseEffect { get; private set; }

    #endregion

    /// <summary>
    /// Cached unlock result, shared by IsUnlocked and IsUnlockedInRun; only Initialize can set it
    /// back to false.
    /// </summary>
    private bool _isUnlocked;

    /// <summary> The level-up bonuses reached in the run (and what passives add), summed; reset by <see cref="Initialize"/> </summary>
    public WeaponDataModifiers Modifiers { get; } = new WeaponDataModifiers();

    /// <summary> Invoked with the new level </summary>
    public event Action<int> LeveledUp;
    /// <summary>
    /// Raised only when RefreshIsUnlocked turns the cache from false to true, which a read of
    /// IsUnlocked can trigger; Initialize sets the cache without raising it.
    /// </summary>
    public event Action<WeaponData> PermanentlyUnlocked;

    #region Properties

    public WeaponId WeaponID => _weaponId;
    public string WeaponName => _weaponName;
    public Sprite WeaponIcon => _weaponIcon;
    public string InGameDescriptionText => _inGameDescriptionText;
    public Weapon WeaponPrefab => _weaponPrefab;
    public WeaponRange WeaponRange => _weaponRange;
    public UniqueWeaponIdentifier UniqueWeaponIdentifier => _uniqueWeaponIdentifier;
    public float SpawnWeight => _spawnWeight;
    public bool CanBeDestroyed => _canBeDestroyed;
    public float Range => _range;

    public bool IsEvolveWeapon => _isEvolveWeapon;
    public bool CanBeEvolved => _canBeEvolved;
    public EvolutionData EvolutionData => _evolutionData;

    public float Damage => _damage;
    public float DamageSecondary => _damageSecondary;
    public float DamageTertiary => _damageTertiary;
    public float CritChance => _critChance;
    public float CritChanceSecondary => _critChanceSecondary;
    public float CritChanceTertiary => _critChanceTertiary;
    public float CritDamagePercent => _critDamagePercent;
    public float StunChance => _stunChance;
    public float StunDuration => _stunDuration;
    public float TakeContactDamageMultiplier => _takeContactDamageMultiplier;
    public float TakeProjectileDamageMultiplier => _takeProjectileDamageMultiplier;
    public bool IsAddEnemiesHitCountToDamage => _isAddEnemiesHitCountToDamage;
    public bool IsMultiplyEnemiesHitCountToDamage => _isMultiplyEnemiesHitCountToDamage;
    public float BonusDamageMultiplierFromEnemiesDamagedCount => _bonusDamageMultiplierFromEnemiesDamagedCount;
    public float MaxBonusDamageFromEnemiesDamagedCount => _maxBonusDamageFromEnemiesDamagedCount;

    public int ProjectileCount => _projectileCount;
    public float ProjectileSpeed => _projectileSpeed;
    public float ProjectileSpeedSecondary => _projectileSpeedSecondary;
    public float ProjectileSpeedTertiary => _projectileSpeedTertiary;
    public int ProjectileBounceCount => _projectileBounceCount;
    public float ExtraProjectileChance => _extraProjectileChance;
    public int Pierce => _pierce;
    public float MovementSpeed => _movementSpeed;

    public float RechargeTime => _rechargeTime;
    public float HitTimer => _hitTimer;
    public float HitTimerSecondary => _hitTimerSecondary;
    public float HitTimerTertiary => _hitTimerTertiary;
    public float Duration => _duration;
    public float DurationSecondary => _durationSecondary;
    public float DurationTertiary => _durationTertiary;
    public bool IsDurationAffectedByProjectileSpeed => _isDurationAffectedByProjectileSpeed;
    public bool IsDurationSecondaryAffectedByProjectileSpeedSecondary => _isDurationSecondaryAffectedByProjectileSpeedSecondary;
    public bool IsDurationTertiaryAffectedByProjectileSpeedTertiary => _isDurationTertiaryAffectedByProjectileSpeedTertiary;

    public float Radius => _radius;
    public float RadiusSecondary => _radiusSecondary;
    public float RadiusTertiary => _radiusTertiary;
    public float ArcDegrees => _arcDegrees;
    public float ArcDegreesSecondary => _arcDegreesSecondary;
    public float ArcDegreesTertiary => _arcDegreesTertiary;

    public float KnockbackForce => _knockbackForce;
    public float KnockbackForceSecondary => _knockbackForceSecondary;
    public float KnockbackForceTertiary => _knockbackForceTertiary;
    public float KnockbackDuration => _knockbackDuration;
    public float KnockbackChance => _knockbackChance;

    public float CompendiumDamage => _compendiumDamage;
    public float CompendiumCritRate => _compendiumCritRate;
    public float CompendiumEffectRadius => _compendiumEffectRadius;
    public float CompendiumSpeed => _compendiumSpeed;
    public bool HasWeaponCooldown => _hasWeaponCooldown;

    /// <summary>
    /// Asks the player's persistence stats on every read; nothing is cached here.
    /// </summary>
    public bool HasDiscover => GameplayManager.GetPlayerPersistenceStats().GetWeaponHasDiscover(WeaponID);

    #endregion

    #region Run State

    /// <summary> 0 while the weapon is not equipped in the run </summary>
    public int Level { get; private set; }
    /// <summary>
    /// Set only by Evolve and cleared by ResetRunState. EvolutionManager lets an evolution through
    /// without a crown when the base weapon already has this flag set.
    /// </summary>
    public bool IsEvolved { get; private set; }

    /// <summary> Whether the unlock conditions were fulfilled when the run started (refreshed only between runs) </summary>
    public bool IsUnlockedInRun => _isUnlocked;

    #endregion

    #region Level Up Texts

    /// <summary>
    /// Each of these properties rebuilds its list from the matching modifier list on every read, so
    /// two reads give two separate lists.
    /// </summary>
    public List<LevelUpItemStatUpgradeTextInfo> Level2BonusText => CalcLocalizedDescriptionForModifiers(_level2Modifiers);
    public List<LevelUpItemStatUpgradeTextInfo> Level3BonusText => CalcLocalizedDescriptionForModifiers(_level3Modifiers);
    public List<LevelUpItemStatUpgradeTextInfo> Level4BonusText => CalcLocalizedDescriptionForModifiers(_level4Modifiers);
    public List<LevelUpItemStatUpgradeTextInfo> Level5BonusText => CalcLocalizedDescriptionForModifiers(_level5Modifiers);
    public List<LevelUpItemStatUpgradeTextInfo> Level6BonusText => CalcLocalizedDescriptionForModifiers(_level6Modifiers);
    public List<LevelUpItemStatUpgradeTextInfo> Level7BonusText => CalcLocalizedDescriptionForModifiers(_level7Modifiers);
    public List<LevelUpItemStatUpgradeTextInfo> Level8BonusText => CalcLocalizedDescriptionForModifiers(_level8Modifiers);
    public List<LevelUpItemStatUpgradeTextInfo> Level9BonusText => CalcLocalizedDescriptionForModifiers(_level9Modifiers);
    public List<LevelUpItemStatUpgradeTextInfo> Level10BonusText => CalcLocalizedDescriptionForModifiers(_level10Modifiers);
    public List<LevelUpItemStatUpgradeTextInfo> EvolutionBonusText => CalcLocalizedDescriptionForModifiers(_evolutionModifiers);

    #endregion

    #region IShopItem

    public bool IsShowInShop => !_unlockedByDefault;
    /// <summary>
    /// Also read from persistence stats on each call; CurrentLevel goes through it as well.
    /// </summary>
    public bool IsBought => GameplayManager.GetPlayerPersistenceStats().GetWeaponUnlockStage(WeaponID);
    public string ShopName => WeaponName;
    public string ShopDescription => InGameDescriptionText;
    /// <summary>
    /// Truncates the float price, so 1499.9 becomes 1499; the default is 1000.
    /// </summary>
    public int ShopPrice => (int)_shopPrice;
    public Sprite ShopIcon => WeaponIcon;
    /// <summary>
    /// With LevelLimit 1, the shop treats the weapon as a single purchase: level 0 before it is
    /// bought, level 1 after.
    /// </summary>
    public int CurrentLevel => IsBought ? 1 : 0;
    public int LevelLimit => 1;

    #endregion

    #region IShopItemUnlockable

    public bool IsUnlockable => _unlockConditions.Count > 0;
    /// <summary>
    /// Only the first condition is described, even though every condition must be fulfilled for the
    /// weapon to unlock.
    /// </summary>
    public string UnlockConditionDescription => _unlockConditions.Count == 0 ? string.Empty : _unlockConditions[0].GetDescription();
    IReadOnlyList<ScriptableCondition> IShopItemUnlockable.UnlockConditions => _unlockConditions;
    /// <summary>
    /// Progress and requirement also read only the first condition and index it directly, so they
    /// need at least one condition in the list.
    /// </summary>
    public int CurrentProgressAsInteger => _unlockConditions[0].GetProgressAsInteger();
    public int RequirementAsInteger => _unlockConditions[0].GetRequirementAsInteger();
    public bool IsDisplayAsUnlockedEvenWhenNotBought => false;

    /// <summary>
    /// Reading this can change state: while the cache is false, it re-evaluates the conditions and
    /// may raise PermanentlyUnlocked.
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

    #endregion

    /// <summary>
    /// Evaluates the unlock conditions and resets the run state: level 0, not evolved, no modifiers.
    /// </summary>
    public void Initialize()
    {
        // Unlike RefreshIsUnlocked, this assignment can also turn the cache back to false when a
        // condition is no longer fulfilled, and it raises no event.
        _isUnlocked = EvaluateUnlockConditions();
        // Clears level, evolution and Modifiers, so bonuses left in these fields from earlier play
        // do not carry over.
        ResetRunState();
    }

    public void RefreshIsUnlocked()
    {
        // Once unlocked, the conditions are not checked again, so the event fires only on the
        // change from false to true.
        if (_isUnlocked)
            return;

        _isUnlocked = EvaluateUnlockConditions();
        if (_isUnlocked)
            PermanentlyUnlocked?.Invoke(this);
    }

    /// <summary>
    /// All returns true for an empty list and stops at the first condition that is not fulfilled.
    /// </summary>
    private bool EvaluateUnlockConditions() => _unlockConditions.All(condition => condition.IsFulfilled());

    /// <summary>
    /// Raises the level by one and applies the modifiers of the new level.
    /// </summary>
    public void IncrementLevel()
    {
        // From level 0 this gives level 1, which applies no list; from 9 it gives 10 and applies
        // _level10Modifiers.
        SetLevel(Level + 1);
    }

    /// <summary>
    /// Sets the level: going up applies the modifiers of each level reached; going down starts again from level 0.
    /// </summary>
    public void SetLevel(int level)
    {
        // At the same level, no modifiers are reapplied and LeveledUp is not raised.
        if (level == Level)
            return;

        // Going down drops every applied modifier, the evolution's included, and clears IsEvolved;
        // the loop then replays from level 1. Example: from 5 to 3, it resets to 0 and applies the
        // lists of levels 2 and 3.
        if (level < Level)
            ResetRunState();

        // Going up from 3 to 5 applies level 4's list, then level 5's. A negative target leaves
        // Level at 0 after the reset.
        while (Level < level)
        {
            Level++;
            ApplyModifiers(GetModifiersOfLevel(Level));
        }

        // Raised once with the final level, not once per level climbed.
        LeveledUp?.Invoke(Level);
    }

    /// <summary>
    /// Evolves the weapon (at max level, with a crown): applies the evolution modifiers.
    /// </summary>
    public void Evolve()
    {
        // A second call adds nothing, so the evolution modifiers never stack twice; checking the
        // level and the crown is left to the caller.
        if (IsEvolved)
            return;

        IsEvolved = true;
        // These stack on top of the level modifiers already in Modifiers; only ResetRunState
        // removes them.
        ApplyModifiers(_evolutionModifiers);
    }

    private void ResetRunState()
    {
        Level = 0;
        IsEvolved = false;
        // Modifiers is reset in place, so anything holding a reference to it sees the cleared
        // values.
        Modifiers.Reset();
    }

    private void ApplyModifiers(IEnumerable<WeaponDataModifier> modifiers)
    {
        foreach (WeaponDataModifier modifier in modifiers)
        {
            // Each modifier applies itself to this object, so the list's order is the order of
            // application.
            modifier.Apply(this);
        }
    }

    private List<WeaponDataModifier> GetModifiersOfLevel(int level)
    {
        // Returns the serialized list itself for levels 2 to 10. Level 0, level 1 and anything
        // above 10 get a new empty list, so those steps add nothing.
        switch (level)
        {
            case 2: return _level2Modifiers;
            case 3: return _level3Modifiers;
            case 4: return _level4Modifiers;
            case 5: return _level5Modifiers;
            case 6: return _level6Modifiers;
            case 7: return _level7Modifiers;
            case 8: return _level8Modifiers;
            case 9: return _level9Modifiers;
            case 10: return _level10Modifiers;
            default: return new List<WeaponDataModifier>();
        }
    }

    /// <summary>
    /// The texts of a level's modifiers for the level-up card: what each adds and the value it leads to,
    /// read from the weapon's stats before the level up.
    /// </summary>
    private List<LevelUpItemStatUpgradeTextInfo> CalcLocalizedDescriptionForModifiers(List<WeaponDataModifier> modifiers)
    {
        try
        {
            // Only modifiers flagged to show on level-up become entries. Each one gets its
            // description and a new-value text computed against WeaponPrefab, and is always marked
            // as an increase.
            return modifiers
                .Where(mod => mod.IsShowDescriptionOnLevelUp)
                .Select(mod => new LevelUpItemStatUpgradeTextInfo(
                    mod.GetLocalizedDescription(),
                    mod.GetLocalizedNewValueDescription(WeaponPrefab),
                    LevelUpItemStatUpgradeTextInfo.ChangeType.Increase))
                .ToList();
        }
        catch (Exception e)
        {
            // An exception from any one modifier drops the whole list: the error is logged and an
            // empty list is returned, so the card shows no bonus texts.
            Debug.LogError("Exception while calculating localization for weapon mods: " + e);
            return new();
        }
    }
}
