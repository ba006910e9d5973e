/*
 * A ScriptableObject asset for a playable character that holds its shop listing, unlock conditions
 * and a set of numeric stats. Each stat sits behind a property whose setter stores the value and
 * raises a change event carrying the old and new value. The same type also acts as a stat
 * modifier: SubscribeToStatChanges registers another CharacterData as a child. After that, any
 * change on a child recomputes this object's matching stat as the sum of that stat over all
 * registered children, and that assignment raises this object's own event. Unlock state is a
 * cached flag: Initialize seeds it, RefreshIsUnlocked never clears it, and PermanentlyUnlocked
 * fires when a refresh first finds every condition fulfilled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "New Character", menuName = "Character")]
public class CharacterData : ScriptableObject, IShopItemUnlockable
{
    [field: SerializeField] public CalveDex.Managers.CharacterDataType CharacterDataType { get; private set; }
    [field: SerializeField] public List<CostumeData> CharacterCostume { get; private set; }
    /// <summary>
    /// Not serialized; CharacterDataContainer.Initialize sets it back to 0 on load, selecting the
    /// first entry of CharacterCostume.
    /// </summary>
    public int              costumeIndex { get; set; }
    [SerializeField]        private PlayableCharacter characterId;
    [field: SerializeField] public Sprite             EndlessPortraitSprite { get; private set; }

    public PlayableCharacter CharacterID   => characterId;
    public string            CharacterName => characterName;

    /// <summary>
    /// A character is listed in the shop only when it has at least one unlock condition.
    /// </summary>
    public bool   IsShowInShop         => IsUnlockable;
    public string ShopDescription      => characterDescription;
    /// <summary>
    /// The float price is cast toward zero, so a price of 1000.9 is shown and charged as 1000.
    /// </summary>
    public int    ShopPrice            => (int)_characterPrice;
    public Sprite ShopIcon             => shopIcon;
    /// <summary>
    /// Treated as a single-level shop item: level 1 once the persisted unlock state says bought,
    /// otherwise 0, against a LevelLimit of 1.
    /// </summary>
    public int    CurrentLevel         => IsBought ? 1 : 0;
    public int    LevelLimit           => 1;
    public string ShopName             => characterName;

    public                                  PassiveData                     CharacterPassive       => characterPassive;
    public                                  SpecialAttackData               CharacterSpecialAttack => specialAttackData;

    [SerializeField] private string        characterName        = string.Empty;
    [SerializeField] private string        characterDescription = string.Empty;
    /// <summary>
    /// These defaults apply to a newly created asset; ResetCharacterStats zeroes them when the
    /// asset is meant to be an additive modifier.
    /// </summary>
    [SerializeField] private float         _characterPrice      = 1000f;
    [SerializeField] private float         _maxHealth           = 100f;
    [SerializeField] private float         _movementSpeed       = 1f;
    [SerializeField] private float         _attackSpeed         = 1f;
    [SerializeField] private float         _criticalRate        = 0.1f;
    [SerializeField] private float         _power               = 1f;
    [SerializeField] private float         _radius              = 1f;
    [SerializeField] private float         _projectileSpeed     = 1f;
    [SerializeField] private float         _xpGain              = 1f;
    [SerializeField] private float         _moneyGain           = 1f;
    [SerializeField] private PassiveData   characterPassive;
    [SerializeField] private SpecialAttackData specialAttackData;

    [SerializeField] public  Sprite        shopIcon;
    [field: SerializeField] public ShopPurchaseFeedbackManager.PURCHASE_EFFECT PurchaseEffect { get; private set; }
    [SerializeField] public  GameObject    characterPrefab;

    /// <summary>
    /// Handlers receive the stat value before and after the assignment; OnStatChangedInt is used
    /// only for ProjectileCount.
    /// </summary>
    public delegate void OnStatChangedFloat(float oldValue, float newValue);

    public delegate void OnStatChangedInt(int oldValue, int newValue);

    public event OnStatChangedFloat MaxHealthChanged;

    /// <summary>
    /// The setter pattern used by every stat below: remember the old value, store the new one, then
    /// raise the event. The event fires on every assignment, even when the value does not change.
    /// </summary>
    public float MaxHealth
    {
        get => _maxHealth;
        set
        {
            var oldValue = _maxHealth;
            _maxHealth = value;
            MaxHealthChanged?.Invoke(oldValue, value);
        }
    }

    public event OnStatChangedFloat PowerupBonusDropChanceChanged;

    /// <summary>
    /// The getter returns the effective chance, the stored base scaled by (1 + multiplier): base
    /// 0.2 with multiplier 0.5 reads as 0.3. The setter writes only the base, but the event reports
    /// effective values, so setting the base to 0.4 here reports (0.3, 0.6).
    /// </summary>
    public float PowerupBonusDropChance
    {
        get => _powerupBonusDropChance * (1f + PowerupBonusDropChanceMultiplier);
        set
        {
            var oldValue = PowerupBonusDropChance;
            _powerupBonusDropChance = value;
            PowerupBonusDropChanceChanged?.Invoke(oldValue, PowerupBonusDropChance);
        }
    }

    /// <summary>
    /// Changing the multiplier raises PowerupBonusDropChanceChanged rather than an event of its
    /// own, reporting the effective drop chance before and after. A parent subscribed to this event
    /// therefore also re-sums when a child's multiplier changes.
    /// </summary>
    public float PowerupBonusDropChanceMultiplier
    {
        get => _powerupBonusDropChanceMultiplier;
        set
        {
            var oldValue = PowerupBonusDropChance;
            _powerupBonusDropChanceMultiplier = value;
            PowerupBonusDropChanceChanged?.Invoke(oldValue, PowerupBonusDropChance);
        }
    }

    public event OnStatChangedFloat InvincibleTimeFrameChanged;

    public float InvincibleTimeFrame
    {
        get => _invincibleTimeFrame;
        set
        {
            var oldValue = _invincibleTimeFrame;
            _invincibleTimeFrame = value;
            InvincibleTimeFrameChanged?.Invoke(oldValue, value);
        }
    }

    public event OnStatChangedFloat EnemySlowChanged;

    public float EnemySlowModifiers
    {
        get => _enemySlowModifiers;
        set
        {
            var oldValue = _enemySlowModifiers;
            _enemySlowModifiers = value;
            EnemySlowChanged?.Invoke(oldValue, value);
        }
    }

    public event OnStatChangedFloat CooldownAdditionChanged;

    public float CooldownAddition
    {
        get => _cooldownAddition;
        set
        {
            var oldValue = _cooldownAddition;
            _cooldownAddition = value;
            CooldownAdditionChanged?.Invoke(oldValue, value);
        }
    }

    public event OnStatChangedFloat CooldownMultiplierChanged;

    public float CooldownMultiplier
    {
        get => _cooldownMultiplier;
        set
        {
            var oldValue = _cooldownMultiplier;
            _cooldownMultiplier = value;
            CooldownMultiplierChanged?.Invoke(oldValue, value);
        }
    }

    public event OnStatChangedFloat HealthRegenOnLevelUpChanged;

    public float HealthRegenOnLevelUp
    {
        get => _healthRegenOnLevelUp;
        set
        {
            var oldValue = _healthRegenOnLevelUp;
            _healthRegenOnLevelUp = value;
            HealthRegenOnLevelUpChanged?.Invoke(oldValue, value);
        }
    }

    public event OnStatChangedFloat MovementSpeedChanged;

    public float MovementSpeed
    {
        get => _movementSpeed;
        set
        {
            var oldValue = _movementSpeed;
            _movementSpeed = value;
            MovementSpeedChanged?.Invoke(oldValue, value);
        }
    }

    public event OnStatChangedFloat AttackSpeedChanged;

    public float AttackSpeed
    {
        get => _attackSpeed;
        set
        {
            var oldValue = _attackSpeed;
            _attackSpeed = value;
            AttackSpeedChanged?.Invoke(oldValue, value);
        }
    }

    public event OnStatChangedFloat CriticalRateChanged;

    public float CriticalRate
    {
        get => _criticalRate;
        set
        {
            var oldValue = _criticalRate;
            _criticalRate = value;
            CriticalRateChanged?.Invoke(oldValue, value);
        }
    }

    public event OnStatChangedFloat PowerChanged;

    public float Power
    {
        get => _power;
        set
        {
            var oldValue = _power;
            _power = value;
            PowerChanged?.Invoke(oldValue, value);
        }
    }

    public event OnStatChangedFloat RadiusChanged;

    public float Radius
    {
        get => _radius;
        set
        {
            var oldValue = _radius;
            _radius = value;
            RadiusChanged?.Invoke(oldValue, value);
        }
    }

    /// <summary>
    /// Zero by default, unlike the stats declared near the top, which default to 1 or 0.1.
    /// </summary>
    [SerializeField] private float _armor;

    public event OnStatChangedFloat ArmorChanged;

    public float Armor
    {
        get => _armor;
        set
        {
            var oldValue = _armor;
            _armor = value;
            ArmorChanged?.Invoke(oldValue, value);
        }
    }

    [SerializeField] private float _takeDamageMultiplier;

    public event OnStatChangedFloat TakeDamageMultiplierChanged;

    public float TakeDamageMultiplier
    {
        get => _takeDamageMultiplier;
        set
        {
            var oldValue = _takeDamageMultiplier;
            _takeDamageMultiplier = value;
            TakeDamageMultiplierChanged?.Invoke(oldValue, value);
        }
    }

    /// <summary>
    /// FormerlySerializedAs lets Unity load values that assets stored under the older field name,
    /// so existing assets keep their data.
    /// </summary>
    [SerializeField, FormerlySerializedAs("_contactDamageMultiplier")]
    private float _takeContactDamageMultiplier;

    [SerializeField, FormerlySerializedAs("_projectileDamageMultiplier")]
    private float _takeProjectileDamageMultiplier;

    public event OnStatChangedFloat TakeProjectileDamageMultiplierChanged;

    public float TakeProjectileDamageMultiplier
    {
        get => _takeProjectileDamageMultiplier;
        set
        {
            var oldValue = _takeProjectileDamageMultiplier;
            _takeProjectileDamageMultiplier = value;
            TakeProjectileDamageMultiplierChanged?.Invoke(oldValue, value);
        }
    }

    public event OnStatChangedFloat TakeContactDamageMultiplierChanged;

    public float TakeContactDamageMultiplier
    {
        get => _takeContactDamageMultiplier;
        set
        {
            var oldValue = _takeContactDamageMultiplier;
            _takeContactDamageMultiplier = value;
            TakeContactDamageMultiplierChanged?.Invoke(oldValue, value);
        }
    }


    [SerializeField] private float _lifesteal;

    public event OnStatChangedFloat LifestealChanged;

    public float Lifesteal
    {
        get => _lifesteal;
        set
        {
            var oldValue = _lifesteal;
            _lifesteal = value;
            LifestealChanged?.Invoke(oldValue, value);
        }
    }

    public event OnStatChangedFloat ProjectileSpeedChanged;

    public float ProjectileSpeed
    {
        get => _projectileSpeed;
        set
        {
            var oldValue = _projectileSpeed;
            _projectileSpeed = value;
            ProjectileSpeedChanged?.Invoke(oldValue, value);
        }
    }

    public event OnStatChangedFloat ExpGainChanged;

    public float ExpGain
    {
        get => _xpGain;
        set
        {
            var oldValue = _xpGain;
            _xpGain = value;
            ExpGainChanged?.Invoke(oldValue, value);
        }
    }

    [SerializeField] private float specialAttackBonus;

    public event OnStatChangedFloat SpecialAttackBonusChanged;

    public float SpecialAttackBonus
    {
        get => specialAttackBonus;
        set
        {
            var oldValue = specialAttackBonus;
            specialAttackBonus = value;
            SpecialAttackBonusChanged?.Invoke(oldValue, value);
        }
    }

    public event OnStatChangedFloat MoneyGainChanged;

    public float MoneyGain
    {
        get => _moneyGain;
        set
        {
            var oldValue = _moneyGain;
            _moneyGain = value;
            MoneyGainChanged?.Invoke(oldValue, value);
        }
    }

    /// <summary>
    /// Defaults to 1 and is the only integer stat, so its event and the matching sum use int
    /// arithmetic.
    /// </summary>
    [SerializeField] private int _projectileCount = 1;

    public event OnStatChangedInt ProjectileCountChanged;

    public int ProjectileCount
    {
        get => _projectileCount;
        set
        {
            var oldValue = _projectileCount;
            _projectileCount = value;
            ProjectileCountChanged?.Invoke(oldValue, value);
        }
    }

    [SerializeField] private float _projectileBonusChance;

    public event OnStatChangedFloat ProjectileBonusChanceChanged;

    public float ProjectileBonusChance
    {
        get => _projectileBonusChance;
        set
        {
            var oldValue = _projectileBonusChance;
            _projectileBonusChance = value;
            ProjectileBonusChanceChanged?.Invoke(oldValue, value);
        }
    }

    /// <summary>
    /// Backs EnemyInstantDeathOnSpawn; the field name is referenced by ResetCharacterStats and by
    /// serialized assets as written.
    /// </summary>
    [SerializeField] private float _enemyInstantDeathOnSpawnOnSpawn;

    public event OnStatChangedFloat EnemyInstantDeathOnSpawnChanged;

    public float EnemyInstantDeathOnSpawn
    {
        get => _enemyInstantDeathOnSpawnOnSpawn;
        set
        {
            var oldValue = _enemyInstantDeathOnSpawnOnSpawn;
            _enemyInstantDeathOnSpawnOnSpawn = value;
            EnemyInstantDeathOnSpawnChanged?.Invoke(oldValue, value);
        }
    }

    [SerializeField] private float _stunChance;

    public event OnStatChangedFloat StunChanceChanged;

    public float StunChance
    {
        get => _stunChance;
        set
        {
            var oldValue = _stunChance;
            _stunChance = value;
            StunChanceChanged?.Invoke(oldValue, value);
        }
    }

    [SerializeField] private float _healthRegenOnLevelUp;
    [SerializeField] private float _invincibleTimeFrame;

    /// <summary>
    /// Exposed read-only through StartingWeapons; it is not touched by ResetCharacterStats or by
    /// the child sums.
    /// </summary>
    [SerializeField] private List<WeaponData> _startingWeapons;

    [SerializeField]                        private float _powerupBonusDropChance;
    [SerializeField]                        private float _powerupBonusDropChanceMultiplier;
    [SerializeField]                        private float _enemySlowModifiers;
    [SerializeField]                        private float _cooldownAddition;

    [field: SerializeField] public RareBugData RareBugData { get; private set; }

    /// <summary>
    /// Plain flags with no change events, and they are not aggregated from children.
    /// </summary>
    [SerializeField] private bool _flipIdleSpriteXEnabled = true;
    [SerializeField] private bool _flipRunSpriteXEnabled  = true;

    public bool FlipIdleSpriteXEnabled
    {
        get => _flipIdleSpriteXEnabled;
        set => _flipIdleSpriteXEnabled = value;
    }

    public bool FlipRunSpriteXEnabled
    {
        get => _flipRunSpriteXEnabled;
        set => _flipRunSpriteXEnabled = value;
    }


    /// <summary>
    /// Defaults to 1. Once a child change triggers the re-sum, this value becomes the sum of the
    /// children's multipliers, not their product.
    /// </summary>
    [SerializeField] private float _cooldownMultiplier = 1f;


    /// <summary>
    /// Available from the inspector's context menu. It writes the backing fields directly,
    /// bypassing the setters, so no change events fire. Zeroed fields make the asset a neutral term
    /// in a parent's sums. Fields not listed here, such as the per-source take-damage multipliers
    /// and the drop-chance multiplier, keep their values.
    /// </summary>
    [ContextMenu("Reset as Stat Modifier Object")]
    public void ResetCharacterStats()
    {
        _characterPrice                     = 0.0f;
        _maxHealth                          = 0.0f;
        _movementSpeed                      = 0.0f;
        _attackSpeed                        = 0.0f;
        _criticalRate                       = 0.0f;
        _power                              = 0.0f;
        _radius                             = 0.0f;
        _armor                              = 0.0f;
        _takeDamageMultiplier               = 0.0f;
        _lifesteal                          = 0.0f;
        _projectileSpeed                    = 0.0f;
        _projectileCount                    = 0;
        _xpGain                             = 0.0f;
        specialAttackBonus                  = 0;
        _stunChance                         = 0;
        _healthRegenOnLevelUp               = 0;
        _invincibleTimeFrame                = 0;
        _projectileBonusChance              = 0;
        _powerupBonusDropChance             = 0;
        _enemySlowModifiers                 = 0;
        _enemyInstantDeathOnSpawnOnSpawn    = 0;
        _moneyGain                          = 0;
        _cooldownAddition                   = 0;
        _cooldownMultiplier                 = 0;
    }

    /// <summary>
    /// Read from the persisted player stats by CharacterID on every access; nothing is cached on
    /// the asset.
    /// </summary>
    public bool IsBought => GameplayManager.GetPlayerPersistenceStats().GetCharacterUnlockState(CharacterID);

    public bool   IsUnlockable        => _unlockConditions.Count > 0;
    /// <summary>
    /// Only the first condition's description is shown; with no conditions the description is
    /// empty.
    /// </summary>
    public string UnlockConditionDescription => _unlockConditions.Count == 0 ? string.Empty : _unlockConditions[0].GetDescription();

    [SerializeField] private List<ScriptableCondition> _unlockConditions;
    IReadOnlyList<ScriptableCondition> IShopItemUnlockable.UnlockConditions => _unlockConditions;

    public event Action<CharacterData> PermanentlyUnlocked;
    /// <summary>
    /// Not serialized. It is set only by Initialize and RefreshIsUnlocked.
    /// </summary>
    private      bool                  _isUnlocked;

    /// <summary>
    /// Once the flag is true it returns at once. Otherwise each read re-evaluates the conditions,
    /// so merely reading this property can raise PermanentlyUnlocked.
    /// </summary>
    public bool IsUnlocked
    {
        get
        {
            if (_isUnlocked)
            {
                return true;
            }

            RefreshIsUnlocked();
            return _isUnlocked;
        }
    }

    /// <summary>
    /// Both values come from the first condition only; with an empty condition list the indexer
    /// throws ArgumentOutOfRangeException, so check IsUnlockable first.
    /// </summary>
    public int CurrentProgressAsInteger => _unlockConditions[0].GetProgressAsInteger();
    public int RequirementAsInteger     => _unlockConditions[0].GetRequirementAsInteger();

    /// <summary>
    /// After the flag turns true, further calls return early, so PermanentlyUnlocked is raised at
    /// most once per true transition made here.
    /// </summary>
    public void RefreshIsUnlocked()
    {
        if (_isUnlocked)
        {
            return;
        }

        _isUnlocked = EvaluateUnlockConditions();

        if (_isUnlocked)
        {
            PermanentlyUnlocked?.Invoke(this);
        }
    }

    /// <summary>
    /// Always false here, while CoffinData returns true for the same member.
    /// </summary>
    public bool IsDisplayAsUnlockedEvenWhenNotBought => false;
    /// <summary>
    /// Auto-property with no backing field in the asset and no change event; it is not part of the
    /// child sums.
    /// </summary>
    public         float                        HealthRegen   { get; set; }
    /// <summary>
    /// Children registered through SubscribeToStatChanges. No duplicate check is made: registering
    /// the same child twice counts it twice in every sum, and its events call each handler twice.
    /// </summary>
    private readonly List<CharacterData> _childStatsModifiers = new List<CharacterData>();

    /// <summary>
    /// Seeds the flag without raising PermanentlyUnlocked, and it can overwrite a true flag with
    /// false if the conditions no longer pass. It also requires characterPassive to be assigned,
    /// since it is dereferenced here.
    /// </summary>
    public void Initialize()
    {
        _isUnlocked = EvaluateUnlockConditions();
        characterPassive.InitializePassiveDescription();
    }

    /// <summary>
    /// Enumerable.All returns true for an empty list, so a character with no unlock conditions
    /// evaluates as unlocked.
    /// </summary>
    public bool EvaluateUnlockConditions()
    {
        return _unlockConditions.All(condition => condition.IsFulfilled());
    }

    /// <summary>
    /// Only moves each condition's progress to fulfilled; _isUnlocked stays as it was until the
    /// next IsUnlocked read or RefreshIsUnlocked call picks up the change and raises
    /// PermanentlyUnlocked.
    /// </summary>
    public void ForceUnlocked()
    {
        foreach (ScriptableCondition condition in _unlockConditions)
        {
            condition.Debug_SetProgressToFulfilled();
        }
    }

    /// <summary>
    /// Registering does not recompute anything: this object keeps its own values until a child
    /// raises an event. After that, each affected stat is replaced by the children's sum, and this
    /// object's own serialized value is not added to it. For example, children with Power 1 and 0.5
    /// give Power 1.5 after either child's Power changes.
    /// </summary>
    public void SubscribeToStatChanges(CharacterData statModifier)
    {
        _childStatsModifiers.Add(statModifier);

        statModifier.MaxHealthChanged                   += OnMaxHealthChanged;
        statModifier.PowerupBonusDropChanceChanged      += OnPowerupBonusDropChanceChanged;
        statModifier.EnemySlowChanged                   += OnEnemySlowChanged;
        statModifier.CooldownAdditionChanged            += OnCooldownAdditionChanged;
        statModifier.CooldownMultiplierChanged          += OnCooldownMultiplierChanged;
        statModifier.HealthRegenOnLevelUpChanged        += OnHealthRegenOnLevelUpChanged;
        statModifier.PowerChanged                       += OnPowerChanged;
        statModifier.RadiusChanged                      += OnRadiusChanged;
        statModifier.ArmorChanged                       += OnArmorChanged;
        statModifier.TakeDamageMultiplierChanged        += OnTakeDamageMultiplierChanged;
        statModifier.MovementSpeedChanged               += OnMovementSpeedChanged;
        statModifier.AttackSpeedChanged                 += OnAttackSpeedChanged;
        statModifier.CriticalRateChanged                += OnCriticalRateChanged;
        statModifier.TakeContactDamageMultiplierChanged += OnTakeContactDamageMultiplierChanged;
        statModifier.TakeProjectileDamageMultiplierChanged += OnTakeProjectileDamageMultiplierChanged;
        statModifier.ProjectileSpeedChanged             += OnProjectileSpeedChanged;
        statModifier.ExpGainChanged                     += OnExpGainChanged;
        statModifier.MoneyGainChanged                   += OnMoneyGainChanged;
        statModifier.ProjectileBonusChanceChanged       += OnProjectileBonusChanceChanged;
        statModifier.EnemyInstantDeathOnSpawnChanged    += OnEnemyInstantDeathOnSpawnChanged;
        statModifier.StunChanceChanged+=OnStunChanceChanged;
        statModifier.ProjectileCountChanged             += OnProjectileCountChanged;
        statModifier.SpecialAttackBonusChanged          += OnSpecialAttackBonusChanged;
        statModifier.InvincibleTimeFrameChanged         += OnInvincibleTimeFrameChanged;
        statModifier.LifestealChanged                   += OnLifestealChanged;
    }

    /// <summary>
    /// Every handler ignores its arguments and re-sums over all children. Because the result is
    /// assigned through the property, this object raises its own event too, so it can itself be a
    /// child of another CharacterData and changes propagate upward.
    /// </summary>
    private void OnMaxHealthChanged(float oldValue, float newValue)
    {
        MaxHealth = _childStatsModifiers.Sum(sm => sm.MaxHealth);
    }

    private void OnPowerupBonusDropChanceChanged(float oldValue, float newValue)
    {
        // Each child contributes its effective chance, which includes the child's multiplier. The
        // sum is stored as this object's base, and reading it applies this object's own multiplier
        // again: a child reading 0.3 gives a parent with multiplier 1 a reading of 0.6.
        PowerupBonusDropChance = _childStatsModifiers.Sum(sm => sm.PowerupBonusDropChance);
    }

    private void OnEnemySlowChanged(float oldValue, float newValue)
    {
        EnemySlowModifiers = _childStatsModifiers.Sum(sm => sm.EnemySlowModifiers);
    }

    private void OnCooldownAdditionChanged(float oldValue, float newValue)
    {
        CooldownAddition = _childStatsModifiers.Sum(sm => sm.CooldownAddition);
    }

    private void OnCooldownMultiplierChanged(float oldValue, float newValue)
    {
        // Summed like every other stat: child multipliers 1 and 0.2 give 1.2.
        CooldownMultiplier = _childStatsModifiers.Sum(sm => sm.CooldownMultiplier);
    }

    private void OnHealthRegenOnLevelUpChanged(float oldValue, float newValue)
    {
        HealthRegenOnLevelUp = _childStatsModifiers.Sum(sm => sm.HealthRegenOnLevelUp);
    }

    private void OnPowerChanged(float oldValue, float newValue)
    {
        Power = _childStatsModifiers.Sum(sm => sm.Power);
    }

    private void OnRadiusChanged(float oldValue, float newValue)
    {
        Radius = _childStatsModifiers.Sum(sm => sm.Radius);
    }

    private void OnArmorChanged(float oldValue, float newValue)
    {
        Armor = _childStatsModifiers.Sum(sm => sm.Armor);
    }

    private void OnTakeDamageMultiplierChanged(float oldValue, float newValue)
    {
        TakeDamageMultiplier = _childStatsModifiers.Sum(sm => sm.TakeDamageMultiplier);
    }

    private void OnMovementSpeedChanged(float oldValue, float newValue)
    {
        MovementSpeed = _childStatsModifiers.Sum(sm => sm.MovementSpeed);
    }

    private void OnAttackSpeedChanged(float oldValue, float newValue)
    {
        AttackSpeed = _childStatsModifiers.Sum(sm => sm.AttackSpeed);
    }

    private void OnCriticalRateChanged(float oldValue, float newValue)
    {
        CriticalRate = _childStatsModifiers.Sum(sm => sm.CriticalRate);
    }

    private void OnTakeContactDamageMultiplierChanged(float oldValue, float newValue)
    {
        TakeContactDamageMultiplier = _childStatsModifiers.Sum(sm => sm.TakeContactDamageMultiplier);
    }

    private void OnTakeProjectileDamageMultiplierChanged(float oldValue, float newValue)
    {
        TakeProjectileDamageMultiplier = _childStatsModifiers.Sum(sm => sm.TakeProjectileDamageMultiplier);
    }


    private void OnProjectileSpeedChanged(float oldValue, float newValue)
    {
        ProjectileSpeed = _childStatsModifiers.Sum(sm => sm.ProjectileSpeed);
    }

    private void OnExpGainChanged(float oldValue, float newValue)
    {
        ExpGain = _childStatsModifiers.Sum(sm => sm.ExpGain);
    }


    private void OnMoneyGainChanged(float oldValue, float newValue)
    {
        MoneyGain = _childStatsModifiers.Sum(sm => sm.MoneyGain);
    }


    private void OnProjectileBonusChanceChanged(float oldValue, float newValue)
    {
        ProjectileBonusChance = _childStatsModifiers.Sum(sm => sm.ProjectileBonusChance);
    }

    private void OnEnemyInstantDeathOnSpawnChanged(float oldValue, float newValue)
    {
        EnemyInstantDeathOnSpawn = _childStatsModifiers.Sum(sm => sm.EnemyInstantDeathOnSpawn);
    }

    private void OnStunChanceChanged(float oldValue, float newValue)
    {
        StunChance = _childStatsModifiers.Sum(sm => sm.StunChance);
    }

    private void OnProjectileCountChanged(int oldValue, int newValue)
    {
        // Integer sum, so children with counts 1 and 2 give 3 projectiles.
        ProjectileCount = _childStatsModifiers.Sum(sm => sm.ProjectileCount);
    }

    private void OnSpecialAttackBonusChanged(float oldValue, float newValue)
    {
        SpecialAttackBonus = _childStatsModifiers.Sum(sm => sm.SpecialAttackBonus);
    }

    private void OnInvincibleTimeFrameChanged(float oldValue, float newValue)
    {
        InvincibleTimeFrame = _childStatsModifiers.Sum(sm => sm.InvincibleTimeFrame);
    }

    private void OnLifestealChanged(float oldValue, float newValue)
    {
        Lifesteal = _childStatsModifiers.Sum(sm => sm.Lifesteal);
    }

    public IReadOnlyList<WeaponData> StartingWeapons => _startingWeapons;

    /// <summary>
    /// FormerlySerializedAs keeps text that assets stored under the older field name.
    /// </summary>
    [SerializeField, TextArea(2, 4), FormerlySerializedAs("_compendiumDescription")]
    public string _compendiumDescriptionText;
}
