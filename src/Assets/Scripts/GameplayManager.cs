/*
 * Runs the player's side of one gameplay run as a scene singleton. It picks the character data,
 * builds layered stat modifiers and exposes summed stats that other systems read. Each frame it
 * sets Time.timeScale from the current GameplayState, advances the run clock, decays the
 * special-attack gauge and ticks active statuses. Experience goes from AddExp into a pool; one
 * coroutine turns the pool into levels, and another turns those levels into rewards that pause
 * play. Room and wave clears, healing, pausing and the end-of-run sequence all write into the
 * shared per-run transient data. Awake must run before Initialize, because the health and stat
 * totals read the modifier layers that Awake creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using CalveDex;
using CalveDex.Manager;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using CalveDex.Managers;
using CalveDex.Services;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace CalveDex.Managers
{
    public partial class GameplayManager : MonoBehaviour
    {
        #region Singleton
        private static GameplayManager _;
        public static GameplayManager Services
        {
            get
            {
                // Unity's overloaded equality makes a destroyed instance compare equal to null.
                // The getter therefore asks the service registry again in that case; otherwise it
                // returns the cached reference.
                if (_ == null)
                {
                    _ = CalveDex.Services.Game.Services.Get<GameplayManager>();
                }

                return _;
            }
        }
        #endregion
        
        /// <summary>
        /// These fields are static, so they survive scene reloads. CurrentCharacter is the key
        /// OnBeforeSplashScreen uses to look up CurrentCharacterData.
        /// </summary>
        public static PlayableCharacter CurrentCharacter = PlayableCharacter.RENFIELD;
        /// <summary>
        /// Shared persistent progression. GetPlayerPersistenceStats recreates it if it is ever
        /// null, and ClearPlayerPersistenceStats replaces it outright.
        /// </summary>
        public static PlayerPersistentProgressionStats playerStats = new();
        public static ShopBackend shop = new();
        public static CharacterData CurrentCharacterData;

        /// <summary>
        /// Base values that every summed stat property adds modifiers to. Awake replaces the
        /// inspector value with CurrentCharacterData when one has been chosen.
        /// </summary>
        [SerializeField] public CharacterData _baseStatsData;
        /// <summary>
        /// Maps seconds of unscaled play time to a gameplay time scale during the coffin effect.
        /// The time of its last key sets how long the effect lasts.
        /// </summary>
        [SerializeField] private AnimationCurve _coffinTimeScaleAnimationCurve;
        
        [SerializeField] public CostumeData _currentCostume;
        public Animator _healthBarAnimator;
        public MMFeedbacks PlayerHurtManagerVFX;
        
        /// <summary>
        /// Must run before this component's Awake so that CurrentCharacterData is already set. When
        /// no entry matches CurrentCharacter it falls back to the first entry, and First throws if
        /// the container is empty.
        /// </summary>
        public static void OnBeforeSplashScreen()
        {
            CurrentCharacterData = CharacterDataContainer.AllData.FirstOrDefault(c => c.CharacterID == CurrentCharacter);
            if (CurrentCharacterData == null)
            {
                CurrentCharacterData = CharacterDataContainer.AllData.First();
            }
        }

        private void Awake()
        {
            // With no statically chosen character, the inspector-assigned base stats stay in use.
            if (CurrentCharacterData)
            {
                _baseStatsData = CurrentCharacterData;
            }
            _damagePerSecondToPlayer = 0;
            _damagePerSecondToPlayerInterval = 1;
            // The balance parameters are loaded before anything reads them, including the debug
            // time scale on the next lines and every speed or rate property.
            GlobalBalanceParameters.current = Resources.Load<GlobalBalanceParameters>("GlobalBalanceParams");
            
            _normalizedInternalGameplayTimeScale = 1;
            DebugGameplayTimeScale = GlobalBalanceParameters.current.baselineUnityTimescale;

            damageNumberPool.InitPool();
            // GetStatModifierData throws KeyNotFoundException, and FinalStatModifiersData stays
            // null, until this call has run.
            InitializeCharacterStats();

            // A run holds at most one coffin: any persistent coffins give 1, none give 0.
            totalCoffin = GameplayManager.GetPlayerPersistenceStats().coffinsTotal > 0 ? 1 : 0;

            // Both arrow managers must sit on this same GameObject; GetComponent returns null
            // otherwise.
            bossArrowManager = gameObject.GetComponent<BossArrowManager>();
            victimArrowManager = gameObject.GetComponent<VictimArrowManager>();
        }

        #region Stats

        /// <summary>
        /// Changed through SetGameState, which also raises GameStateChanged. UpdateTime and
        /// CursorActivator read it every frame.
        /// </summary>
        public GameplayState GameState { get; private set; } = GameplayState.Playing;

        public bool CanDie { get; set; } = true;

        public float BossDamageMultiplier { get; set; } = 1.0f;

        public float BasicEnemyContactDamageMultiplier { get; set; } = 1.0f;

        /// <summary>
        /// Cap for _characterLevel. Once it is reached, ProcessPooledExp stops granting levels.
        /// </summary>
        [SerializeField]
        private int maxLevel = 60;
        
        [field: FormerlySerializedAs("_specialAttackCeil")] 
        [field: SerializeField]
        public float SpecialAttackCeil { get; private set; } = 100.0f;

        [SerializeField]
        private float _specialAttackDecayRate = 0.15f;

        [SerializeField]
        private float _specialAttackDecayInterval = 1.0f;

        [SerializeField]
        private float _specialAttackDecayTimer = 7.0f;

        [SerializeField]
        private bool _specialAttackCanDecay = true;
        
        public DamageNumberPool damageNumberPool = new();

        /// <summary>
        /// Re-armed on every OnRoomClear call, including calls that return early.
        /// </summary>
        private bool _canPlayNearDeathVO = true;

        public bool IsAlive { get; private set; }

        /// <summary>
        /// One modifier layer per CharacterDataType except the first enum value.
        /// InitializeCharacterStats fills it, and GetStatModifierData reads it.
        /// </summary>
        private readonly Dictionary<CharacterDataType, CharacterData> _allStatModifiers = new();

        public float DebugGameplayTimeScale { get; set; } = 1.0f;

        /// <summary>
        /// Multiplied with DebugGameplayTimeScale while Playing. Co_CoffinEffects drives it within
        /// 0 to 1.
        /// </summary>
        private float _normalizedInternalGameplayTimeScale = 1f;

        public List<DamageType> ImmunityToDamageType { get; set; } = new();

        private float IFramesDurationInSec = 0.5f;

        public CharacterData FinalStatModifiersData { get; private set; }

        public float CurrentHP => _hp;

        public int MaxLevel => maxLevel;

        public bool LevelUpEnabled { get; private set; }

        public bool IsPauseAnimating { get; set; } = false;

        public bool IsInvincible => _invincibilityCounter > 0;

        public bool IsInvisible => _invisibilityCounter > 0;

        /// <summary>
        /// The stat totals below follow one pattern: the base value plus the same field on
        /// FinalStatModifiersData. The NoTemporary variants instead add only the talent,
        /// shop-upgrade and, for some stats, rare-bug layers. That leaves out layers such as the
        /// room and nightmare-mode modifiers.
        /// </summary>
        public float PlayerMaxHealth => _baseStatsData.MaxHealth+ FinalStatModifiersData.MaxHealth;

        public float PlayerMaxHealthNoTemporary =>
            _baseStatsData.MaxHealth
            + GetStatModifierData(CharacterDataType.StatModifierTalent).MaxHealth
            + GetStatModifierData(CharacterDataType.StatModifierShopUpgrade).MaxHealth
            + GetStatModifierData(CharacterDataType.StatModifierRareBug).MaxHealth;

        /// <summary>
        /// Example: a raw speed of 5 with globalSpeedMulti 1.2 and playerMoveSpeedMulti 1.0 gives
        /// 6.
        /// </summary>
        public float PlayerMovementSpeed => PlayerMovementSpeedWithoutGlobalMultiplier 
                                            * GlobalBalanceParameters.current.globalSpeedMulti 
                                            * GlobalBalanceParameters.current.playerMoveSpeedMulti;

        /// <summary>
        /// On top of base plus final modifiers, this adds the rare-bug layer's movement speed and
        /// PlayerMovementSpeedMultiplier.
        /// </summary>
        public float PlayerMovementSpeedWithoutGlobalMultiplier => _baseStatsData.MovementSpeed + FinalStatModifiersData.MovementSpeed 
                                                                + GetStatModifierData(CharacterDataType.StatModifierRareBug).MovementSpeed 
                                                                + PlayerMovementSpeedMultiplier;

        /// <summary>
        /// This value is added, not multiplied, into PlayerMovementSpeedWithoutGlobalMultiplier.
        /// </summary>
        public float PlayerMovementSpeedMultiplier { get; set; } = 0.0f;

        public float PlayerCooldownAddition => FinalStatModifiersData.CooldownAddition;

        /// <summary>
        /// Attack speed is scaled by both the global speed multiplier and the weapon rate
        /// multiplier from the balance parameters.
        /// </summary>
        public float PlayerAttackSpeed => PlayerAttackSpeedNoGlobalMultiplier 
                                          * GlobalBalanceParameters.current.globalSpeedMulti 
                                          * GlobalBalanceParameters.current.weaponRateMulti; 

        public float PlayerCooldownMultiplier => _baseStatsData.CooldownMultiplier + FinalStatModifiersData.CooldownMultiplier;

        public float PlayerAttackSpeedNoGlobalMultiplier => _baseStatsData.AttackSpeed + FinalStatModifiersData.AttackSpeed;

        public float PlayerAttackSpeedNoGlobalAndNoTemporary =>
            _baseStatsData.AttackSpeed
            + GetStatModifierData(CharacterDataType.StatModifierTalent).AttackSpeed
            + GetStatModifierData(CharacterDataType.StatModifierShopUpgrade).AttackSpeed
            + GetStatModifierData(CharacterDataType.StatModifierRareBug).AttackSpeed;

        public float PlayerCriticalRate => _baseStatsData.CriticalRate + FinalStatModifiersData.CriticalRate;

        public float PlayerCriticalRateNoTemporary =>
            _baseStatsData.CriticalRate
            + GetStatModifierData(CharacterDataType.StatModifierTalent).CriticalRate
            + GetStatModifierData(CharacterDataType.StatModifierShopUpgrade).CriticalRate
            + GetStatModifierData(CharacterDataType.StatModifierRareBug).CriticalRate;

        public float PlayerPowerUpDropChanceBonus => _baseStatsData.PowerupBonusDropChance + FinalStatModifiersData.PowerupBonusDropChance;

        public float EnemySlowModifiers => _baseStatsData.EnemySlowModifiers + FinalStatModifiersData.EnemySlowModifiers;

        /// <summary>
        /// Like a few totals below, this NoTemporary variant leaves out the rare-bug layer.
        /// </summary>
        public float SlowModifiersNoTemporary => 
            _baseStatsData.EnemySlowModifiers
            + GetStatModifierData(CharacterDataType.StatModifierTalent).EnemySlowModifiers
            + GetStatModifierData(CharacterDataType.StatModifierShopUpgrade).EnemySlowModifiers;

        public float PlayerHealthRegenOnLevelUp => _baseStatsData.HealthRegenOnLevelUp + FinalStatModifiersData.HealthRegenOnLevelUp;

        public float PlayerHealthRegenOnLevelUpNoTemporary =>
            _baseStatsData.HealthRegenOnLevelUp
            + GetStatModifierData(CharacterDataType.StatModifierTalent).HealthRegenOnLevelUp
            + GetStatModifierData(CharacterDataType.StatModifierShopUpgrade).HealthRegenOnLevelUp;

        public float PlayerStunChance => _baseStatsData.StunChance + FinalStatModifiersData.StunChance;

        public float PlayerInvincibleTimeFrame => _baseStatsData.InvincibleTimeFrame + FinalStatModifiersData.InvincibleTimeFrame;

        public float PlayerPower => _baseStatsData.Power + FinalStatModifiersData.Power;

        public float PlayerPowerNoTemporary =>
            _baseStatsData.Power
            + GetStatModifierData(CharacterDataType.StatModifierTalent).Power
            + GetStatModifierData(CharacterDataType.StatModifierShopUpgrade).Power
            + GetStatModifierData(CharacterDataType.StatModifierRareBug).Power;

        public float PlayerRadius => _baseStatsData.Radius + FinalStatModifiersData.Radius;

        public float PlayerRadiusNoTemporary =>
            _baseStatsData.Radius
            + GetStatModifierData(CharacterDataType.StatModifierTalent).Radius
            + GetStatModifierData(CharacterDataType.StatModifierShopUpgrade).Radius
            + GetStatModifierData(CharacterDataType.StatModifierRareBug).Radius;

        public float PlayerRadiusReduction { get; set; } = 0;

        public float PlayerArmor => _baseStatsData.Armor + FinalStatModifiersData.Armor;

        public float PlayerArmorNoTemporary =>
            _baseStatsData.Armor
            + GetStatModifierData(CharacterDataType.StatModifierTalent).Armor
            + GetStatModifierData(CharacterDataType.StatModifierShopUpgrade).Armor
            + GetStatModifierData(CharacterDataType.StatModifierRareBug).Armor;

        /// <summary>
        /// These three multipliers are offsets from 1. Summed modifiers of -0.25 give 0.75, and
        /// +0.5 gives 1.5.
        /// </summary>
        public float PlayerTakeDamageMultiplier => 1.0f + (_baseStatsData.TakeDamageMultiplier + FinalStatModifiersData.TakeDamageMultiplier);

        public float PlayerTakeContactDamageMultiplier => 1.0f + (_baseStatsData.TakeContactDamageMultiplier + FinalStatModifiersData.TakeContactDamageMultiplier);

        public float PlayerTakeProjectileDamageMultiplier => 1.0f + (_baseStatsData.TakeProjectileDamageMultiplier + FinalStatModifiersData.TakeProjectileDamageMultiplier);

        public float PlayerLifesteal => _baseStatsData.Lifesteal + FinalStatModifiersData.Lifesteal;

        public float PlayerProjectileBonusChance => _baseStatsData.ProjectileBonusChance + FinalStatModifiersData.ProjectileBonusChance;

        public float PlayerProjectileBonusChanceNoTemporary =>
            _baseStatsData.ProjectileBonusChance
            + GetStatModifierData(CharacterDataType.StatModifierTalent).ProjectileBonusChance
            + GetStatModifierData(CharacterDataType.StatModifierShopUpgrade).ProjectileBonusChance;

        public float InstaDeathChanceBonus =>
            _baseStatsData.EnemyInstantDeathOnSpawn + FinalStatModifiersData.EnemyInstantDeathOnSpawn;

        public float PlayerProjectileSpeed => PlayerProjectileSpeedNoGlobalMultiplier * GlobalBalanceParameters.current.globalSpeedMulti;
            
        public float PlayerProjectileSpeedNoGlobalMultiplier => _baseStatsData.ProjectileSpeed + FinalStatModifiersData.ProjectileSpeed;

        public float PlayerProjectileSpeedNoGlobalAndNoTemporary =>
            _baseStatsData.ProjectileSpeed
            + GetStatModifierData(CharacterDataType.StatModifierTalent).ProjectileSpeed
            + GetStatModifierData(CharacterDataType.StatModifierShopUpgrade).ProjectileSpeed;

        /// <summary>
        /// InitializeNightmareMode subtracts percentage reductions from this value; a 20 percent
        /// reduction lowers it by 0.2.
        /// </summary>
        public float PlayerProjectileSpeedMultiplier { get; set; } = 0.0f;

        public float PlayerExpGain => _baseStatsData.ExpGain
                                      + FinalStatModifiersData.ExpGain;
        public float PlayerExpGainNoTemporary => _baseStatsData.ExpGain
                                      + GetStatModifierData(CharacterDataType.StatModifierTalent).ExpGain
                                      + GetStatModifierData(CharacterDataType.StatModifierShopUpgrade).ExpGain;

        public float PlayerMoneyGain => _baseStatsData.MoneyGain
                                        + FinalStatModifiersData.MoneyGain;

        public float PlayerMoneyGainNoTemporary => _baseStatsData.MoneyGain
                                        + GetStatModifierData(CharacterDataType.StatModifierTalent).MoneyGain
                                        + GetStatModifierData(CharacterDataType.StatModifierShopUpgrade).MoneyGain;

        public int PlayerProjectileCount => _baseStatsData.ProjectileCount + FinalStatModifiersData.ProjectileCount;
        public bool HasCoffin
        {
            get
            {
                // True when the persistent save holds any coffin and the current run has not used
                // one. It does not read CoffinCount.
                return (GetPlayerPersistenceStats().coffinsTotal > 0) && (CurrentRunTransientData.Get().hasUsedCoffin == false);
            }

        }
        /// <summary>
        /// An offset from 1: a summed bonus of 0.2 turns a fill of 10 into 12 in
        /// AddSpecialAttackFill.
        /// </summary>
        private float SpecialAttackBonus => 1.0f + _baseStatsData.SpecialAttackBonus + FinalStatModifiersData.SpecialAttackBonus;
        public float SpecialAttackDamageMultiplier { get; set; }

        /// <summary>
        /// When this nightmare-mode flag is set, both shop-upgrade methods skip writing their
        /// modifier layers.
        /// </summary>
        private bool IsStatUpgradesDisabled => CurrentRunNightmareModeData.Get().DisableStatUpgrades;

        public float MoneyGainBonusMultiplier { get; set; }
        public float PowerUpDurationAddition { get; set; }
        public float BasicEnemyMovementSpeedSlowModifier { get; set; }
        public bool DebugIsActive { get; set; }

        private int totalCoffin;

        public int CoffinCount
        {
            get => totalCoffin;
            // Clamped to 0 or 1: setting 3 stores 1 and setting -1 stores 0.
            set => totalCoffin = Mathf.Clamp(value, 0, 1);
        }

        public int AdditionalCoffin { get; set; }
        #endregion


        #region Gameplay

        /// <summary>
        /// Starts a run after Awake. Outside endless levels it sets up partner effects, then resets
        /// health, level, experience and flags and starts the two experience coroutines. Each call
        /// starts another pair of coroutines, so it is meant to run once per run.
        /// </summary>
        public void Initialize()
        {
            if(LevelManager.Services.Data.LevelId != LevelId.ENDLESS)
            {
                var partnerData = CurrentRunPartnerData.Get();
                partnerData.InitializePartnerEffects();
                Debug.Log($"CURRENTLY EQUIPPING {partnerData.PartnerDatas.Count} PARTNERS");
                foreach (var item in partnerData.PartnerDatas)
                {
                    Debug.Log($"PARTNER {item.PartnerName} || {item.GetDescription()}");
                }
            }
            
            CanDie = true;
            // Full health uses PlayerMaxHealth, so the shop and rare-bug layers written in Awake
            // already count.
            _hp = PlayerMaxHealth;
            _isUpdatePlayTimer = true;
            IsAlive = true;
            LevelUpEnabled = true;
            _canLevelUp = true;
            _characterLevel = 1;
            _exp = 0f;
            hasBeenDamagedThisRoom = false;

            // ProcessPooledExp turns pooled experience into queued levels. CheckLevelUpRewards
            // then pays those levels out one at a time.
            StartCoroutine(ProcessPooledExp());
            StartCoroutine(CheckLevelUpRewards());

            // The special attack prefab is parented under the character's special-attack transform
            // and registered with SpecialAttackManager. The gauge methods read it from there.
            GameObject specialAttackInstance = Instantiate(CurrentCharacterData.CharacterSpecialAttack.specialAttackPrefab, CharacterController.Services.SpecialAttackTransform);
            SpecialAttackManager.Services.currentSpecialAttack = specialAttackInstance.GetComponent<SpecialAttack>();

            GameplayUIManager.Services.Initialization();
            
            CurrentRunTransientData.Get().SetCurrentlyCharacterUsed(CurrentCharacterData);
            // startTime anchors currentLevelTime, which UpdateTime recomputes every frame.
            CurrentRunTransientData.Get().startTime = Time.time;
        }

        public void SetCharacterCostume()
        {
            // costumeIndex must be a valid index into CharacterCostume; otherwise the lookup
            // throws before the animator is changed.
            int costumeIndex = CurrentCharacterData.costumeIndex;
            
            CharacterAnimationController.Services.Animator.runtimeAnimatorController = CurrentCharacterData.CharacterCostume[costumeIndex].CostumeAnimation;
            _currentCostume = CurrentCharacterData.CharacterCostume[costumeIndex];
            _currentCostume.equipCostume = true;
        }

        /// <summary>
        /// Clears run-only counters and code-added listeners when the component is disabled.
        /// RemoveAllListeners leaves listeners assigned in the inspector in place.
        /// </summary>
        private void OnDisable()
        {
            playerStats.totalEggheadsConsumed = 0;
            OnPlayerDamaged.RemoveAllListeners();
            OnPlayerHealed.RemoveAllListeners();
            CurrentRunPartnerData.Get().TerminatePartnerEffects();
        }

        /// <summary>
        /// Each call stacks on the previous one, so calling twice halves healing twice and doubles
        /// the added cooldown and reductions.
        /// </summary>
        public void InitializeNightmareMode(CurrentRunNightmareModeData nightmareModeData)
        {
            if(nightmareModeData.HalfHealEffects)
                _hpRecoverMultiplier  /= 2;
            GetStatModifierData(CharacterDataType.StatModifierNightmareMode).CooldownAddition += nightmareModeData.CooldownAddition;
            
            PlayerRadiusReduction += nightmareModeData.WeaponRadiusReduction;
            // ProjectileSpeedReduction is a percentage: 20 lowers the multiplier by 0.2.
            PlayerProjectileSpeedMultiplier -= nightmareModeData.ProjectileSpeedReduction / 100.0f;
        }

        /// <summary>
        /// Time scale is set first, so the gauge and statuses in the same frame see the state this
        /// frame chose.
        /// </summary>
        private void Update()
        {
            UpdateTime();

            UpdateSpecialAttackFill();
            
            UpdateStatuses();
        }

        private void UpdateTime()
        {
            // Paused and LevelingUp freeze time. Playing combines the coffin curve with the debug
            // scale; for example, 0.5 times 1 gives 0.5. GameOver uses the debug scale alone.
            switch (GameState)
            {
                case GameplayState.Paused:
                    Time.timeScale = 0;
                    break;
                case GameplayState.LevelingUp:
                    Time.timeScale = 0;
                    break;
                case GameplayState.Playing:
                    Time.timeScale = _normalizedInternalGameplayTimeScale * DebugGameplayTimeScale;
                    break;
                case GameplayState.GameOver:
                    Time.timeScale = DebugGameplayTimeScale;
                    break;
            }

            if(_isUpdatePlayTimer)
            {
                if(GameState != GameplayState.GameOver)
                {
                    CurrentRunTransientData currentRunTransientData = CurrentRunTransientData.Get();
                    // Time.time is scaled and stops while timeScale is 0, so pauses and level-up
                    // menus do not add to currentLevelTime.
                    currentRunTransientData.currentLevelTime = Time.time - currentRunTransientData.startTime;
                }
            }

            CursorActivator();
        }

        private void CursorActivator()
        {
            // With a controller the cursor is left as it is. With a mouse it is shown in menus and
            // at game over, and during play only when debug or aiming support is on.
            if (InputManager.StaticCurrentDevice == ControlDevice.Controller)
                return;
            
            switch (GameState)
            {
                case GameplayState.Paused:
                    CursorManager.Services.EnableCursor();
                    break;
                case GameplayState.LevelingUp:
                    CursorManager.Services.EnableCursor();
                    break;
                case GameplayState.Playing:
                    if (DebugIsActive || PersistentSettingsData.Get().isAimingSupportOn)
                    {
                        CursorManager.Services.EnableCursor();
                    }
                    else
                    {
                        CursorManager.Services.DisableCursor();
                    }
                    break;
                case GameplayState.GameOver:
                    CursorManager.Services.EnableCursor();
                    break;
            }
        }

        private void UpdateStatuses()
        {
            // Slots fill lazily through ApplyStatus, so empty slots are skipped with the null
            // check.
            foreach (Status status in _statuses)
            {
                status?.Update();
            }
        }

        public void SetGameState(GameplayState value)
        {
            // Setting the same state again raises no event.
            if (GameState == value)
                return;

            GameState = value;
            GameStateChanged?.Invoke(GameState);
        }

        public void DebugSetHP(float value)
        {
            // Sets health directly with no clamp to max. It still plays the hurt feedback,
            // refreshes the HP bar and fires OnPlayerDamaged as a real hit would.
            _hp = value;
            GameplayUIManager.Services.UpdateHP(_hp, PlayerMaxHealth);

            if (PlayerHurtManagerVFX != null)
                PlayerHurtManagerVFX.PlayFeedbacks();
            
            OnPlayerDamaged?.Invoke();
        }

        #endregion

        #region Collectibles

        public UnityEvent OnPlayerHealed;

        public UnityEvent OnPlayerDamaged;

        public UnityEvent OnCoffinUsed;

        public UnityEvent<float> OnExpGained = new();

        public UnityEvent OnLevelUp;

        public Color32 notMaxLevel;
        public Color32 maxLevelColor;
        public Color32 evolveLevel;
        public Color32 maxCharacterLevelColor;
        public Color32 defaultSpecialGaugeColor;

        //-----EXP-----//
        public int _characterLevel = 1;
        /// <summary>
        /// Holds progress within the current level only. It resets to 0 on each level gained, while
        /// pooledExp holds experience not yet applied.
        /// </summary>
        public float _exp;
        private int _score;
        private bool _canLevelUp;
        /// <summary>
        /// Experience needed per level: level n reads entry n-1 through GetExpRequiredForLevel, so
        /// level 1 needs 172 and level 2 needs 371.
        /// </summary>
        private float[] expTable = {
                        172, 371, 598, 853, 1134, 1444, 1526, 1609, 1691, 1774, 1856, 1939, 2021, 2104, 2186, 2269, 2351, 2434, 2516, 2599, 2681, 
            2764, 2846, 2929, 3011, 3094, 3176, 3259, 3341, 3424, 3506, 3589, 3671, 3754, 3836, 3919, 4001, 4084, 4166, 4249, 4331, 4414, 
            4496, 4579, 4661, 4744, 4826, 4909, 4991, 5074, 5156, 5239, 5321, 5404, 5486, 5569, 5651, 5734, 5816, 5899, 5981, 6064, 6146, 
            6229, 6311, 6394, 6476, 6559, 6641, 6724, 6806, 6889, 6971, 7054, 7136, 7219, 7301, 7384, 7466, 7549, 7631, 7714, 7796, 7879, 
            7961, 8044, 8126, 8209, 8291, 8374, 8456, 8539, 8621, 8704, 8786, 8869, 8951, 9034, 9116, 9199, 9281, 9364, 9446, 9529, 9611, 
            9694, 9776, 9859, 9941, 10024, 10106, 10189, 10271, 10354, 10436, 10519, 10601, 10684, 10766
        };
        
        /// <summary>
        /// AddExp only adds to this pool; ProcessPooledExp is what moves it into _exp and levels.
        /// </summary>
        public float pooledExp;
        /// <summary>
        /// Queue of levels whose rewards are still owed. ProcessPooledExp appends to it and
        /// CheckLevelUpRewards removes from the front.
        /// </summary>
        private List<int> levelsToReward = new List<int>();

        /// <summary>
        /// Every half second it moves pooled experience into the level bar, gaining at most one
        /// level per pass. Example: level 1 needs 172, _exp is 100 and the pool holds 150. The 72
        /// still missing is taken from the pool, leaving 78; level 1 is queued for its reward, the
        /// level becomes 2 and _exp resets to 0. On the next pass, 78 is below 371, so _exp becomes
        /// 78.
        /// </summary>
        private IEnumerator ProcessPooledExp()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                
                // Waits out pauses and level-up menus, so no level is gained while time is frozen.
                yield return new WaitUntil(() => GameState == GameplayState.Playing);

                // With level-ups disabled, the pool keeps growing until they are enabled again.
                if(!LevelUpEnabled)
                    continue;
                
                if (pooledExp < 0.01f)
                    continue;

                float levelUpRequiredExp = GetExpRequiredForLevel(_characterLevel);
                float remainingExpToNextLevelUp = levelUpRequiredExp - _exp;
                
                if ((_exp + pooledExp) >= levelUpRequiredExp)
                {
                    // At the cap the level is pinned and pooledExp is not reduced, so the pool
                    // keeps growing from AddExp.
                    if (_characterLevel >= maxLevel)
                    {
                        _characterLevel = maxLevel;
                    }
                    else
                    {
                        levelsToReward.Add(_characterLevel);
                        
                        pooledExp -= remainingExpToNextLevelUp;
                        _characterLevel++;
                        _exp = 0;
                    }

                    // The one-second wait spaces out several levels gained from one large pool.
                    yield return new WaitForSeconds(1f);
                }
                else
                {
                    _exp += pooledExp;
                    pooledExp = 0;
                }
            }
        }

        /// <summary>
        /// Loads the level-up VFX once, then checks every frame for owed levels. It plays the
        /// effect and sound, opens the level-up screen and holds until the state leaves LevelingUp.
        /// _canLevelUp false, such as after a boss death, holds rewards in the queue while levels
        /// still accrue.
        /// </summary>
        private IEnumerator CheckLevelUpRewards()
        {
            var levelUpVfx = Addressables.LoadAssetAsync<GameObject>("LevelUpVfx");
            yield return levelUpVfx;

            while (true)
            {
                if (_canLevelUp && levelsToReward.Count > 0 && GameState == GameplayState.Playing)
                {
                    // If the load yields no object, the level-up still proceeds without the
                    // effect.
                    if (levelUpVfx.Result)
                    {
                        Instantiate(levelUpVfx.Result, CharacterController.Services.gameObject.transform);
                    }
                    AudioManager.Services.PlaySfx("LevelUp", AudioManager.Services.OtherSoundEffectsList);
                    
                    // A single pending level gets a longer lead-in than a backlog of several.
                    if (levelsToReward.Count == 1)
                    {
                        yield return new WaitForSeconds(1.75f);
                    }
                    else
                    {
                        yield return new WaitForSeconds(0.25f);
                    }
                    
                    // Checked again after the delay, because a pause or boss death may have
                    // happened during it.
                    yield return new WaitUntil(() => _canLevelUp && GameState == GameplayState.Playing);
                    
                    levelsToReward.RemoveAt(0);
                    // LevelingUp freezes time through UpdateTime, and the loop below waits until
                    // another state is set.
                    SetGameState(GameplayState.LevelingUp);

                    GameplayUIManager.Services.UpdateCharacterLevel(_characterLevel);
                    GameplayUIManager.Services.ShowLevelUpCanvas();
                    
                    // The fill uses the new level's requirement: 78 carried toward level 2's 371
                    // shows about 21 percent.
                    GameplayUIManager.Services.ExpFill.SetFillPercent((_exp + pooledExp) / GetExpRequiredForLevel(_characterLevel));
                   
                    GatewayManager.Services.UpdateCharacterLevel(_characterLevel);

                    // Uses the permanent regen total, not PlayerHealthRegenOnLevelUp, and AddHp
                    // still applies the heal multiplier.
                    if (PlayerHealthRegenOnLevelUpNoTemporary > 0)
                    {
                        AddHp(PlayerHealthRegenOnLevelUpNoTemporary);
                    }
                        
                    OnLevelUp?.Invoke();
                    yield return new WaitUntil(() => GameState != GameplayState.LevelingUp);
                }
                
                yield return null;
            }
        }

        /// <summary>
        /// Level 0 shares level 1's cost. Levels inside the table read entry level-1, and every
        /// level past the end of the table costs 1.
        /// </summary>
        public float GetExpRequiredForLevel(int level)
        {
            if (level == 0)
            {
                return expTable[0];
            }

            if (level <= expTable.Length)
            {
                return expTable[level - 1];
            }

            return 1f;
        }

        /// <summary>
        /// Called for each damage instance the player deals. It raises OnPlayerDealtDamage, heals
        /// by lifesteal, updates the per-weapon summary for the win screen, and adds the damage to
        /// the run total.
        /// </summary>
        public void OnEnemyDamagedByPlayer(float realDamage, Weapon weapon)
        {
            OnPlayerDealtDamage?.Invoke(realDamage);
            
            float playerLifesteal = PlayerLifesteal;
            if (playerLifesteal > 0)
            {
                    // Lifesteal is a fraction of damage: 40 damage at 0.05 heals 2 before the heal
                    // multiplier.
                    AddHp(realDamage * playerLifesteal);
            }

            if (weapon != null)
            {
                bool foundWeapon = false;
                // Every entry whose name matches is updated, not only the first, and the result is
                // stored back into the list slot.
                for (int i = 0; i < CurrentRunTransientData.Get().winWeponDatas.Count; i++)
                {
                    if (CurrentRunTransientData.Get().winWeponDatas[i].weaponName == weapon.Data.WeaponName)
                    {
                        foundWeapon = true;
                        CurrentRunTransientData.Get().winWeponDatas[i] = ModifyWinWeaponData(CurrentRunTransientData.Get().winWeponDatas[i], weapon.GetBaseWeapon(), realDamage);
                    }
                }

                // The first hit by an unlisted weapon creates its entry, starting the damage total
                // from that hit.
                if (!foundWeapon)
                {
                    CurrentRunTransientData.Get().winWeponDatas.Add(ModifyWinWeaponData(new WinWeaponData(), weapon.GetBaseWeapon(), realDamage));
                }

                CurrentRunTransientData.Get().IncreaseWeaponDamageDealt(realDamage);
                
            }
            // Counted even when no weapon is given, so the run total can exceed the per-weapon
            // sums.
            CurrentRunTransientData.Get().damageDealt.Value += realDamage;
        }

        /// <summary>
        /// Overwrites the display fields with the weapon's current level, time and DPS on every
        /// hit; only damage accumulates.
        /// </summary>
        private WinWeaponData ModifyWinWeaponData(WinWeaponData data, Weapon weapon, float damage)
        {
            data.weaponName = weapon.Data.WeaponName;
            data.weaponSprite = weapon.Data.WeaponIcon;
            data.rank = weapon.Level;
            data.damage += damage;
            data.secs = weapon.EquippedTime;
            data.averageDPS = weapon.AverageDPS;
            data.isEvolve = weapon.Data.IsEvolveWeapon || weapon.Data.IsEvolved;
            return data;
        }

        /// <summary>
        /// Scaled by globalExpRate, then pooled: 10 at a rate of 1.5 pools 15. Nothing is added
        /// after game over, and the UI shows _exp plus the pool against the current level's cost.
        /// </summary>
        public void AddExp(float value)
        {
            value *= GlobalBalanceParameters.current.globalExpRate;

            if (GameState == GameplayState.GameOver)
                return;

            OnExpGained.Invoke(value);
            CurrentRunTransientData.Get().expGained += value;
            
            pooledExp += value;

            GameplayUIManager.Services.ShowExpGainFeedback(_exp + pooledExp, GetExpRequiredForLevel(_characterLevel), value);
        }

        public void AddCoins(int value)
        {
            // Coins stop counting once the run is over; they go into the transient run data, not
            // the persistent save.
            if (GameState == GameplayState.GameOver)
                return;

            CurrentRunTransientData.Get().coinsEarned += value;
            GameplayUIManager.Services.UpdateCoins(CurrentRunTransientData.Get().coinsEarned);
        }

        public void ResetCoins()
        {
            // Zeroes only this run's coin count and refreshes the display.
            CurrentRunTransientData.Get().coinsEarned = 0;
            GameplayUIManager.Services.UpdateCoins(CurrentRunTransientData.Get().coinsEarned);
        }

        #endregion

        #region Talents

        public UnityEvent OnSpecialFull;
        public UnityEvent PassiveOnTrigger;
        public UnityEvent PassiveOffTrigger;

        public UnityEvent OnSpecialEmptied;
        public UnityEvent OnRoomCleared;
        public UnityEvent WeaponSelectedOnLevelUp;




        #endregion
        
        #region Status


        /// <summary>
        /// The gauge value. The methods below keep it between 0 and SpecialAttackCeil and mirror it
        /// to the UI after each change.
        /// </summary>
        public Observable<float> SpecialAttack;

        private bool _isUpdatePlayTimer = false;

        private Coroutine _damageOverTimeToPlayerCoroutine = null;
        private float _damagePerSecondToPlayer = 0f;
        /// <summary>
        /// Seconds between damage-over-time ticks. Awake sets it to 1, and
        /// AddDamageOverTimeToPlayer shifts it.
        /// </summary>
        private float _damagePerSecondToPlayerInterval;

        public BossArrowManager bossArrowManager;
        public VictimArrowManager victimArrowManager;

        

        /// <summary>
        /// One slot per StatusType, indexed by the enum's integer value, so every value must stay
        /// below Status.TypeCount.
        /// </summary>
        private Status[] _statuses = new Status[Status.TypeCount];

        /// <summary>
        /// Counters rather than flags let overlapping sources nest: the player stays invincible or
        /// invisible until every source has decremented.
        /// </summary>
        private int _invincibilityCounter = 0;
        private int _invisibilityCounter = 0;
        /// <summary>
        /// Set only while DamageTakenIFrameRoutine runs.
        /// </summary>
        private bool hasIFramesFromTakingDamage = false;
        
        private Coroutine iframesRoutine;

        /// <summary>
        /// Taken from the rare-bug crit-damage upgrade in AddRareShopUpgrades; it sits outside the
        /// modifier layers.
        /// </summary>
        public float PlayerBugCriticalDamage;

        /// <summary>
        /// Restarts both countdowns, so decay waits the full _specialAttackDecayTimer again before
        /// its next tick.
        /// </summary>
        public void ResetSpecialAttackCountdowns()
        {
            _specialAttackDecayTimerCountdown = 0f;
            _specialAttackDecayIntervalCountdown = 0f;
        }
        
        private float _specialAttackDecayIntervalCountdown = 0f;
        private float _specialAttackDecayTimerCountdown = 0f;
        
        /// <summary>
        /// Runs only while Playing. First the grace timer fills, then every
        /// _specialAttackDecayInterval seconds the gauge loses _specialAttackDecayRate of its
        /// current value. The grace countdown is not reset after a tick, so decay continues every
        /// interval until ResetSpecialAttackCountdowns is called.
        /// </summary>
        private void UpdateSpecialAttackFill()
        {
            if (GameState != GameplayState.Playing)
                return;
            
            if (_specialAttackDecayTimerCountdown < _specialAttackDecayTimer)
            {
                _specialAttackDecayTimerCountdown += Time.deltaTime;
                return;
            }

            if (_specialAttackDecayIntervalCountdown < _specialAttackDecayInterval)
            {
                _specialAttackDecayIntervalCountdown += Time.deltaTime;
                return;
            }

            // While decay is off, the interval countdown stays full, so a tick fires on the first
            // frame after decay is turned back on.
            if (_specialAttackCanDecay)
            {
                ReduceSpecialAttackFill(_specialAttackDecayRate);
                _specialAttackDecayIntervalCountdown = 0;
            }
        }

        public void AddSpecialAttackFill(float value)
        {
            // Fill is ignored while the special attack is active.
            if (SpecialAttackManager.Services.currentSpecialAttack.IsActive)
                return;

            SpecialAttack.Value += SpecialAttackBonus * value;
            if (SpecialAttack.Value >= SpecialAttackCeil)
            {
                if (SpecialAttackManager.Services && SpecialAttackManager.Services.currentSpecialAttack)
                {
                    SpecialAttackManager.Services.currentSpecialAttack.CanActivate.Value = true;
                }
                 
                SpecialAttack.Value = SpecialAttackCeil;
                TutorialCanvas.Instance.TryShowSpecialAttackTutorial();
                // Fires on every call that reaches the ceiling, including calls made while the
                // gauge is already full.
                OnSpecialFull?.Invoke();
            }
           
            GameplayUIManager.Services.UpdateSpecialAttackFill(SpecialAttack.Value, SpecialAttackCeil, 0.5f);
        }

        public void ReduceSpecialAttackFill(float value)
        {
            var specialAttack = SpecialAttackManager.Services;
            // Activation is revoked on any reduction, not only on emptying.
            specialAttack.currentSpecialAttack.CanActivate.Value = false;
            
            // Proportional reduction: 0.15 takes 80 to 68. The gauge reaches 0 only when value is
            // 1 or more.
            SpecialAttack.Value -= SpecialAttack.Value * value;
            if (SpecialAttack.Value <= 0f)
            {
                if (specialAttack != null)
                {
                    if (specialAttack.currentSpecialAttack)
                    {
                        specialAttack.currentSpecialAttack.CanActivate.Value = false;
                    }
                }
                
                SpecialAttack.Value = 0f;
                OnSpecialEmptied?.Invoke();
            }

            GameplayUIManager.Services.UpdateSpecialAttackFill(SpecialAttack.Value, SpecialAttackCeil, 0.5f);
        }

        public void EmptySpecialAttack()
        {
            // Unlike ReduceSpecialAttackFill, this does not refresh the gauge UI.
            SpecialAttackManager.Services.currentSpecialAttack.CanActivate.Value = false;
            SpecialAttack.Value = 0;
            OnSpecialEmptied?.Invoke();
        }

        public void ToggleSpecialAttackDecay(bool value)
        {
            _specialAttackCanDecay = value;
        }

        /// <summary>
        /// Damage and interval accumulate across callers: adding 3 then -3 brings the damage back
        /// to 0 and stops the ticks. Any nonzero total starts the coroutine if it is not already
        /// running.
        /// </summary>
        public void AddDamageOverTimeToPlayer(float damage, float damageIntervalAddition)
        {
            _damagePerSecondToPlayer += damage;
            _damagePerSecondToPlayerInterval += damageIntervalAddition;

            // Approximately treats float drift around zero as zero.
            if (Mathf.Approximately(_damagePerSecondToPlayer, 0))
            {
                if (_damageOverTimeToPlayerCoroutine != null)
                {
                    StopCoroutine(_damageOverTimeToPlayerCoroutine);
                    _damageOverTimeToPlayerCoroutine = null;
                    return;
                }
            }
            else
            {
                if (_damageOverTimeToPlayerCoroutine == null)
                {
                    _damageOverTimeToPlayerCoroutine = StartCoroutine(Co_DealDamageOverTimeToPlayer());
                }
            }
        }
        
        private IEnumerator Co_DealDamageOverTimeToPlayer()
        {
            // The interval is read once at start, so later interval changes take effect only after
            // the coroutine is stopped and started again.
            var waitForSeconds = new WaitForSeconds(_damagePerSecondToPlayerInterval);

            while (true)
            {
                // The first tick lands immediately on start, then one per interval, through
                // ReduceHp with the Lasting damage type.
                ReduceHp(_damagePerSecondToPlayer, false, true, DamageType.Lasting);
                yield return waitForSeconds;    
            }
        }

        public void ApplyStatus(StatusType type)
        {
            // The first application creates and starts the status. A status that has ended is
            // started again. An active one is refreshed only when refreshable and is otherwise
            // left alone.
            Status status = _statuses[(int) type];
            if (status == null)
            {
                int index = (int) type;
                _statuses[index] = StatusManager.Services.CreateStatus(type, CharacterController.Services);
                _statuses[index].Start();
                return;
            }

            if (!status.IsActive)
            {
                status.Start();
                return;
            }
            
            if (status.IsRefreshable)
            {
                status.Refresh();
            }
        }
        
        public void UnapplyPlayerStatus(StatusType type)
        {
            Status status = _statuses[(int) type];
            // Ending keeps the status object in its slot, so a later ApplyStatus restarts it
            // rather than creating a new one.
            if (status != null)
                status.End();
        }

        public void ResetPlayerStatus(StatusType type)
        {
            _statuses[(int) type]?.Reset();
        }
        
        public void UpgradePlayerStatus(StatusType type)
        {
            Status status = _statuses[(int) type];
            if (status != null)
                status.Upgrade();
        }

        public bool TryGetPlayerStatus(StatusType type, out Status status)
        {
            // Returns true for any created status, whether or not it is currently active.
            status = _statuses[(int) type];
            return status != null;
        }

        #endregion
        
        #region Room

        /// <summary>
        /// 0 at full health; can be negative after DebugSetHP sets health above max.
        /// </summary>
        public float MissingHP => PlayerMaxHealth - CurrentHP;

        /// <summary>
        /// Flashes the sprite and holds the damage i-frame flag for IFramesDurationInSec, then
        /// clears the stored routine handle so a new one can start.
        /// </summary>
        private IEnumerator DamageTakenIFrameRoutine()
        {
            StartCoroutine(CharacterController.Services.FlashSpriteAlpha(IFramesDurationInSec));
            hasIFramesFromTakingDamage = true;
            yield return new WaitForSeconds(IFramesDurationInSec);
            hasIFramesFromTakingDamage = false;
            iframesRoutine = null;
        }

        /// <summary>
        /// Extra waves a room must survive before it counts as cleared; OnRoomClear uses up one per
        /// call.
        /// </summary>
        public int AdditionalWaves { get; set; } = 0;
        public bool GameWon { get; private set; }

        /// <summary>
        /// Records the boss clear time. Outside endless mode it blocks further level-up rewards for
        /// the rest of the run.
        /// </summary>
        public void OnBossDeath(string bossId, float timeAlive)
        {
            CurrentRunTransientData.Get().AddBossLeastTimeDefeated(bossId, timeAlive);
            
            if (!LevelManager.Services.EndlessMode)
            {
                _canLevelUp = false;
            }
        }

        /// <summary>
        /// Handles the end of a room or wave. Pending extra waves start a new wave instead.
        /// Otherwise it updates run statistics, opens gates, stops spawning, magnetizes drops, and
        /// either grants the room-clear bonus or starts the next endless wave. It also records
        /// remaining HP.
        /// </summary>
        public void OnRoomClear()
        {
            _canPlayNearDeathVO = true;
            // Checked after re-arming the near-death voice line, so repeated calls still re-arm
            // it.
            if (LevelManager.Services.RoomClearStatus == LevelManager.RoomStatus.Cleared)
                return;

            if (AdditionalWaves > 0)
            {
                // An extra wave does not count as a room cleared and skips the no-damage streak.
                UtilityManager.Services.SpawnWaveClear();
                DelayNewWaveStart();
                AdditionalWaves--;
                return;
            }

            var runtimeData = CurrentRunTransientData.Get();

            //Check if player took damage without killing all enemies
            if (!hasBeenDamagedThisRoom)
                runtimeData.IncrementRoomsClearedConsecutivelyWithoutDamageChanged();
            else
                runtimeData.ClearRoomsClearedConsecutivelyWithoutDamageChanged();

            if(LevelManager.Services.EndlessMode)
                runtimeData.IncrementEndlessModeWaveClearCount();
            
            runtimeData.roomsCleared += 1;
            OnRoomCleared?.Invoke();
            LevelManager.Services.CurrentRoom.OnRoomClear();
            // Any room type other than Normal also counts as a completed challenge room.
            if(LevelManager.Services.CurrentRoom.Type != RoomSegments.RoomType.Normal)
                CurrentRunTransientData.Get().challengeRoomsCompleted.Value += 1;

            if (LevelManager.Services.ExtractionPhaseSelection != LevelManager.ExtractionPhase.None && !LevelManager.Services.TimerHasElapsed)
            {
                // Heals 5 percent of missing health plus 5: at 40 of 100, that is 0.05 × 60 + 5 =
                // 8 before the heal multiplier.
                AddHp(0.05f * (PlayerMaxHealth - CurrentHP) + 5);
                GameplayUIManager.Services.RoomProgressGauge_SetActive(false);
            }
          
            // Extraction rooms keep their gates and their status, so they are not marked Cleared
            // here.
            if (LevelManager.Services.CurrentRoom.isExtractionRoom == false)
            {
                if (!LevelManager.Services.EndlessMode)
                {
                    LevelManager.Services.CurrentRoom.RemoveGates();
                }
                
                LevelManager.Services.RoomClearStatus = LevelManager.RoomStatus.Cleared;
            }

            EnemyManager.Services.ToggleSpawning(false);

            SpawnClearResult();

            CollectiblesManager.Services.MagnetizeAllExpBugs();
            CollectiblesManager.Services.MagnetizeAllLoot();

            // Story levels get a movement bonus until RemoveRoomClearModifiers. Endless mode
            // instead advances the wave counter and schedules the next wave.
            if (!LevelManager.Services.EndlessMode)
            {
                AddRoomClearModifiers();
            }
            else
            {
                LevelManager.Services.RoomCount += 1;
                GameplayUIManager.Services.UpdateWaveCounter();
                CurrentRunTransientData.Get().AddEndlessModeWave(CurrentCharacter);
                DelayNewWaveStart();

                //if room count is over the threshold, it will take some transient data and store them to persistent data
                //in order to trigger the achievements via vanilla key since there is no actual level to beat.
                if (LevelManager.Services.RoomCount > 30 && CurrentRunTransientData.Get().characterBeatLevel.Count <= 0)
                {
                    CurrentRunTransientData.Get().SetLevelHasBeatenWithCharacter(LevelManager.Services.Data.LevelId, CurrentCharacterData.CharacterID);
                }
            }
            
            // Records health at the end of every fully cleared room, including endless waves.
            CurrentRunTransientData.Get().AddRoomToHpFinished(CurrentHP);
        }

        private void AddRoomClearModifiers()
        {
            // Must stay paired with RemoveRoomClearModifiers; each unmatched call shifts the room
            // layer's speed by 0.5.
            GetStatModifierData(CharacterDataType.StatModifierRoom).MovementSpeed += 0.5f;
        }

        public void RemoveRoomClearModifiers()
        {
            GetStatModifierData(CharacterDataType.StatModifierRoom).MovementSpeed -= 0.5f;
            // Also ends the room's damage tracking, so the next room's no-damage check starts
            // fresh.
            hasBeenDamagedThisRoom = false;
        }

        public void SpawnClearResult()
        {
            // Story levels show the area-clear result and endless mode the wave-clear result.
            if (!LevelManager.Services.EndlessMode)
            {
                UtilityManager.Services.SpawnAreaClear();
                return;
            }
            
            UtilityManager.Services.SpawnWaveClear();
            Debug.Log("SpawnWaveClear");
        }

        public void DelayNewWaveStart()
        {
            // Starts the next wave after a fixed 3-second delay.
            StartCoroutine(Co_DelayNewWaveStart(3));
        }

        private IEnumerator Co_DelayNewWaveStart(float delayTime)
        {
            // When no endless boss is due, the timer and dream effect are stopped during the gap.
            // Otherwise they keep running into the boss wave.
            if (!LevelManager.Services.CanSpawnBossInEndlessMode)
            {
                LevelManager.Services.HideDreamEffect();
                GameplayUIManager.Services.SetExtractionTimer(String.Empty);
                LevelManager.Services.StopTimer();
            }
            
            // The wait uses scaled time, so pausing stretches the gap.
            yield return new WaitForSeconds(delayTime);
            
            LevelManager.Services.RoomClearStatus = LevelManager.RoomStatus.NotCleared;
            LevelManager.Services.StartTimer();
            EnemyManager.Services.ToggleSpawning(true);
            EnemyManager.Services.BeginNewEnemyWaveFromRoomChange();

            // Both branches clear the extraction phase; a boss wave spawns the boss instead of
            // showing the progress gauge.
            if (LevelManager.Services.CanSpawnBossInEndlessMode)
            {
                LevelManager.Services.ExtractionPhaseSelection = LevelManager.ExtractionPhase.None;
                LevelManager.Services.CurrentRoom.SpawnBossInRoom();
            }
            else
            {
                LevelManager.Services.ExtractionPhaseSelection = LevelManager.ExtractionPhase.None;
                GameplayUIManager.Services.RoomProgressGauge_SetActive(true);
            }

            CurrentRunRareBug currentRunRareBug = CurrentRunRareBug.Get();
            // In endless mode a rare skeleton spawns once RoomCount passes the rare-bug spawn
            // threshold.
            if (LevelManager.Services.EndlessMode && LevelManager.Services.RoomCount > currentRunRareBug.EndlessRareSkeletonSpawnRate)
            {
                LevelManager.Services.CurrentRoom.SpawnEndlessSkeleton();
            }
        }

        #endregion

        #region Player HP

        public event Action<GameplayState> GameStateChanged;
        public event Action<float> OnPlayerDealtDamage;

        private float _hp;
        /// <summary>
        /// Multiplies every heal in AddHp; nightmare mode can halve it.
        /// </summary>
        private float _hpRecoverMultiplier = 1f;

        /// <summary>
        /// OnRoomClear reads it to extend or reset the no-damage streak, and
        /// RemoveRoomClearModifiers clears it.
        /// </summary>
        public bool hasBeenDamagedThisRoom;

        public CharacterData GetStatModifierData(CharacterDataType characterDataType)
        {
            // Throws KeyNotFoundException for the first CharacterDataType value and before
            // InitializeCharacterStats has run.
            return _allStatModifiers[characterDataType];
        }

        public void SetLevelUpEnabled(bool value) => LevelUpEnabled = value;


        /// <summary>
        /// Creates FinalStatModifiersData and one reset CharacterData per modifier type,
        /// subscribing the final data to each layer. It then writes the shop and rare-bug layers
        /// from saved progression.
        /// </summary>
        private void InitializeCharacterStats()
        {
            FinalStatModifiersData = ScriptableObject.CreateInstance<CharacterData>();
            FinalStatModifiersData.ResetCharacterStats();

            // Enum.GetValues returns values in ascending order, so Skip(1) drops the lowest enum
            // value, which gets no layer.
            var allStatModifierTypes = Enum.GetValues(typeof(CharacterDataType)).Cast<CharacterDataType>().Skip(1);

            foreach (var modifierType in allStatModifierTypes)
            {
                var data = ScriptableObject.CreateInstance<CharacterData>();
                data.ResetCharacterStats();
                FinalStatModifiersData.SubscribeToStatChanges(data);
                _allStatModifiers.Add(modifierType, data);
            }

            AddStatShopUpgrades();
            AddRareShopUpgrades();
        }

        private void AddStatShopUpgrades()
        {
            // ToDictionary throws if two upgrade entries share a statType.
            var statUpgradeReference = StatUpgradeDataContainer.AllData.ToDictionary(sud => sud.statType);

            // Each stat is effect per level times purchased level: 5 per level at level 3 adds 15
            // max health.
            float maxHealth = statUpgradeReference[StatType.MAXHP].effectPerLevel * playerStats.statUpgradeLevels[StatType.MAXHP];
            float power = statUpgradeReference[StatType.POWER].effectPerLevel * playerStats.statUpgradeLevels[StatType.POWER];
            float radius = statUpgradeReference[StatType.RADIUS].effectPerLevel * playerStats.statUpgradeLevels[StatType.RADIUS];
            float armor = statUpgradeReference[StatType.ARMOR].effectPerLevel * playerStats.statUpgradeLevels[StatType.ARMOR];
            float movementSpeed = statUpgradeReference[StatType.MOVEMENTSPEED].effectPerLevel * playerStats.statUpgradeLevels[StatType.MOVEMENTSPEED];
            float attackSpeed = statUpgradeReference[StatType.ATTACKSPEED].effectPerLevel * playerStats.statUpgradeLevels[StatType.ATTACKSPEED];
            float criticalRate = statUpgradeReference[StatType.CRIT].effectPerLevel * playerStats.statUpgradeLevels[StatType.CRIT];
            // Rerolls are granted before the disable check, so nightmare mode keeps them even when
            // stat upgrades are off.
            CurrentRunTransientData.Get().RerollsRemaining = playerStats.statUpgradeLevels[StatType.REROLLS];

            if (IsStatUpgradesDisabled) return;

            var statModifier = _allStatModifiers[CharacterDataType.StatModifierShopUpgrade];
            statModifier.MaxHealth = maxHealth;
            statModifier.Power = power;
            statModifier.Radius = radius;
            statModifier.Armor = armor;
            statModifier.MovementSpeed = movementSpeed;
            statModifier.AttackSpeed = attackSpeed;
            statModifier.CriticalRate = criticalRate;
        }

        

        public void AddRareShopUpgrades()
        {
            // 레어 업그레이드 레벨 가져오기
            if (IsStatUpgradesDisabled) return;
            
            // Values depend on the current character, so CurrentCharacterData must be set before
            // Awake.
            float armor = playerStats.GetRareBugUpgradeLevelStats(CurrentCharacterData.CharacterID, RareBugStatsID.ARMOR);
            float power = playerStats.GetRareBugUpgradeLevelStats(CurrentCharacterData.CharacterID, RareBugStatsID.POWER);
            float maxHealth = playerStats.GetRareBugUpgradeLevelStats(CurrentCharacterData.CharacterID, RareBugStatsID.MAXHEALTH);
            float cooldown = playerStats.GetRareBugUpgradeLevelStats(CurrentCharacterData.CharacterID, RareBugStatsID.COOLDOWN);
            float critRate = playerStats.GetRareBugUpgradeLevelStats(CurrentCharacterData.CharacterID, RareBugStatsID.CRITRATE);
            float movementSpeed = playerStats.GetRareBugUpgradeLevelStats(CurrentCharacterData.CharacterID, RareBugStatsID.MOVEMENTSPEED);
            float range = playerStats.GetRareBugUpgradeLevelStats(CurrentCharacterData.CharacterID, RareBugStatsID.RANGE);
            PlayerBugCriticalDamage = playerStats.GetRareBugUpgradeLevelStats(CurrentCharacterData.CharacterID, RareBugStatsID.CRITDAMAGE);
            

            var statModifier = _allStatModifiers[CharacterDataType.StatModifierRareBug];
            statModifier.MaxHealth = maxHealth;
            statModifier.Power = power;
            statModifier.Radius = range;
            statModifier.Armor = armor;
            statModifier.MovementSpeed = movementSpeed;
            // The cooldown upgrade is written into AttackSpeed and the range upgrade into Radius.
            statModifier.AttackSpeed = cooldown;
            statModifier.CriticalRate = critRate;
        }

        public void AddHp(float value)
        {
            // Scaled by the heal multiplier, then capped at PlayerMaxHealth: 10 at a multiplier of
            // 0.5 adds 5.
            float addedValue = value * _hpRecoverMultiplier;
            _hp += addedValue;

            if(_hp >= PlayerMaxHealth)
            {
                _hp = PlayerMaxHealth;
            }
            
            // The heal animation and OnPlayerHealed run on every call, even when health was
            // already full.
            _healthBarAnimator.Play("HealEffect");
            GameplayUIManager.Services.UpdateHP(_hp, PlayerMaxHealth);
            OnPlayerHealed.Invoke();
        }
        
        /// <summary>
        /// Drives the internal time scale along the coffin curve, clamped to 0 to 1. The curve's
        /// clock advances only while Playing and uses unscaled time, so the slowdown is not slowed
        /// by itself. After the loop ends, the scale stays at the last evaluated value.
        /// </summary>
        private IEnumerator Co_CoffinEffects()
        {
            float duration = _coffinTimeScaleAnimationCurve[_coffinTimeScaleAnimationCurve.length-1].time;
            float timer = 0;

            while(timer < duration)
            {
                if(GameState == GameplayState.Playing)
                {
                    timer += Time.unscaledDeltaTime;
                }

                float x = Mathf.Clamp01(_coffinTimeScaleAnimationCurve.Evaluate(timer));
                _normalizedInternalGameplayTimeScale = x;

                yield return null;
            }
        }

        /// <summary>
        /// Pairs with DecrementInvincibilityCounter; any positive total makes IsInvincible true.
        /// </summary>
        public void IncrementInvincibilityCounter(int value = 1)
        {
            _invincibilityCounter += value;
        }

        public void DecrementInvincibilityCounter(int value = 1)
        {
            _invincibilityCounter -= value;
        }

        /// <summary>
        /// Toggles are ignored while a pause animation runs and in level-up or game over. The two
        /// animation callbacks clear IsPauseAnimating.
        /// </summary>
        public void TogglePause()
        {
            if (IsPauseAnimating)
                return;
            
            if (GameState == GameplayState.LevelingUp || GameState == GameplayState.GameOver)
                return;

            if(GameState == GameplayState.Playing)
            {
                Pause();
                return;
            }

            if(GameState == GameplayState.Paused)
            {
                Unpause();
            }
        }

        private void Pause()
        {
            // Time is frozen directly as well as through UpdateTime, so it stops within this
            // frame.
            SetGameState(GameplayState.Paused);
            Time.timeScale = 0;
            AudioManager.Services.PauseAllLoopingSfx();
            GameplayUIManager.Services.ShowPauseMenu();
        }

        /// <summary>
        /// The state is not changed here; OnUnpauseAnimationFinished returns to Playing, so time
        /// stays frozen while the menu hides.
        /// </summary>
        private void Unpause()
        {
            AudioManager.Services.UnpauseAllLoopingSfx();
            AudioManager.Services.PlaySfx("Pause", AudioManager.Services.UISoundEffectsList);
            GameplayUIManager.Services.HidePauseMenu();
        }

        public void OnPauseAnimationFinished()
        {
            IsPauseAnimating = false;
        }

        public void OnUnpauseAnimationFinished()
        {
            IsPauseAnimating = false;
            
            // A game over during the unpause animation is not overwritten by Playing.
            if (GameState == GameplayState.GameOver)
                return;
            
            SetGameState(GameplayState.Playing);
        }

        /// <summary>
        /// Ends the run. A win records stage completion and, outside endless mode, applies coin
        /// bonuses. Then the transient run data is moved into the persistent save and the state
        /// switches to GameOver. A loss also shows the end canvas, death animation and game-over
        /// audio.
        /// </summary>
        public void SetGameStateAsGameOver(bool isWin)
        {
            GameWon = isWin;
            
            if(isWin)
            {
                var data = LevelManager.Services.Data;
                GetPlayerPersistenceStats().FinishStage(data.LevelId);
                GetPlayerPersistenceStats().totalRunsCompleted++;
                if (!LevelManager.Services.EndlessMode)
                {
                    // Bonuses are applied before the transient data is saved, so the saved coin
                    // total includes them.
                    ApplyMoneyGainBonusMultiplier();
                    ApplyNightmareModeMoneyBonus();
                }
            }

            LevelManager.Services.OnGameOver();
            AchievementsManager.Services.TrySaveAchievements();
            CurrentRunTransientData.Get().ApplyRunTransientsToPersistentData(LevelManager.Services.Data, isWin);
            SetGameState(GameplayState.GameOver);
            
            if (!isWin)
            {
                GameplayUIManager.Services.ShowGameEndCanvas();
                CharacterAnimationController.Services.PlayDeathAnimation();
            }
            
            CharacterController.Services.EnableOverrideMovement(Vector2.zero, false);
            if (!isWin)
            {
                AudioManager.Services.PlaySfx("GameOver", AudioManager.Services.OtherSoundEffectsList);
                AudioManager.Services.ChangeBGM("Renfield - Game Over", false);
            }

            AudioManager.Services.StopAllLoopingSfx();

            if (SteamLeaderboardScoreUploader.Instance != null)
            {
                SteamLeaderboardScoreUploader.Instance.TryUploadingAllScores();
            }
        }

        void ApplyMoneyGainBonusMultiplier()
        {
            int coinEarned = CurrentRunTransientData.Get().coinsEarned;
            // Example: 200 coins at a multiplier of 0.25 gives a bonus of 50 and a total of 250;
            // the bonus is truncated to an int.
            int bonusBonus = (int)(coinEarned * MoneyGainBonusMultiplier);
            CurrentRunTransientData.Get().coinsEarned += bonusBonus;

            Debug.Log($"EARNED: {coinEarned} || BONUS: {bonusBonus} || TOTAL: {CurrentRunTransientData.Get().coinsEarned}");
        }
        
        void ApplyNightmareModeMoneyBonus()
        {
            int coinEarned = CurrentRunTransientData.Get().coinsEarned;
            int moneyBonusMultiplierFromDifficulty = NightmareModeData.Get().GetTotalRank();
            // Three percent per nightmare rank, applied after the money-gain bonus: 250 coins at
            // rank 5 gives 37. The pre-bonus 250 is kept separately.
            int moneyGainBonusFromDifficulty = (int)(coinEarned * moneyBonusMultiplierFromDifficulty * 0.03f );

            CurrentRunTransientData.Get().coinsEarnedWithoutNightmareBonus = CurrentRunTransientData.Get().coinsEarned;
            
            // Add the calculated bonus to the total coins earned
            CurrentRunTransientData.Get().coinsEarned += moneyGainBonusFromDifficulty;
        }
        
        public void RunEndlessModeExitSequence()
        {
            // The clear time is stored before the game-over call writes the run to persistent
            // data.
            SetLevelClearedTime();
            SetGameStateAsGameOver(true);
            CharacterAnimationController.Services.UpdateCharacterAnimationToIdle();
            CharacterController.Services.EnableOverrideMovement(Vector2.zero, false);
            EnemyManager.Services.ToggleSpawning(false);
            EnemyManager.Services.DisableEnemyActivity();
            LevelManager.Services.SpawnBatSwarmOnEndlessModeExit();
        }

        public void DisplayWinScreen()
        {
            UtilityManager.Services.SpawnWinScreen();
        }
        
        /// <summary>
        /// Performs the same exit steps in a different order: it freezes the player and enemies
        /// first, waits 2 seconds, then ends the run and shows the win screen.
        /// </summary>
        private IEnumerator Co_RunEndlessModeExitSequence()
        {
            CharacterAnimationController.Services.UpdateCharacterAnimationToIdle();
            CharacterController.Services.EnableOverrideMovement(Vector2.zero, false);
            EnemyManager.Services.ToggleSpawning(false);
            EnemyManager.Services.DisableEnemyActivity();
            LevelManager.Services.SpawnBatSwarmOnEndlessModeExit();
            yield return new WaitForSeconds(2);
            SetGameStateAsGameOver(true);
            UtilityManager.Services.SpawnWinScreen();
        }

        public void SetLevelClearedTime()
        {
            var gameTime = CurrentRunTransientData.Get().currentLevelTime;
            // Uses currentLevelTime, which excludes paused time.
            GetPlayerPersistenceStats().SetLevelClearedTime(LevelManager.Services.Data.LevelId, gameTime);
        }

        #endregion

        #region Player Stealth
        
        public void IncrementInvisibilityCounter()
        {
            // Only the first source turns the sprite transparent and caches the position; later
            // ones just count.
            if (_invisibilityCounter <= 0)
            {
                CharacterAnimationController.Services.TurnTransparencyOn(0.25f);
                CharacterController.Services.CacheLastPosition();
            }

            _invisibilityCounter++;
        }

        public void DecrementInvisibilityCounter()
        {
            _invisibilityCounter--;

            // Transparency turns off once every source has ended.
            if (_invisibilityCounter <= 0)
            {
                CharacterAnimationController.Services.TurnTransparencyOff(0.25f);
            }
        }

        #endregion

        #region Additional Methods

        public static PlayerPersistentProgressionStats GetPlayerPersistenceStats()
        {
            // Recreates the stats object if it has been cleared to null.
            if (playerStats == null)
            {
                playerStats = new PlayerPersistentProgressionStats();
            }

            return playerStats;
        }

        public static void ClearPlayerPersistenceStats()
        {
            playerStats = new PlayerPersistentProgressionStats();
        }

        public Status GetStatusFromList(StatusType type)
        {
            return _statuses[(int)type];
        }
        
        #endregion
        
        public void SetStopPlaying() => this._isUpdatePlayTimer = false;

        private void OnDestroy()
        {
            // The shared final-stat data is reset, and the time scale is restored so the next
            // scene does not start frozen.
            FinalStatModifiersData.ResetCharacterStats();
            Time.timeScale = 1;
        }

        public void ExitToTitleScreen()
        {
            // State and time scale are reset before the scene change, so nothing stays frozen at
            // the title screen.
            SetGameState(GameplayState.Playing);
            Time.timeScale = 1;
            
            CollectiblesManager.Services.ReturnAllToPools();
            TalentsManager.Services.Reset();
            SaveSystem.SaveProgression();
            SceneManager.LoadScene(0);
        }

        public void Activator()
        {
            StartCoroutine(DelayActivator());
        }

        private IEnumerator DelayActivator()
        {
            // Waits until the end of the frame before enabling the special attack manager.
            yield return new WaitForEndOfFrame();
            SpecialAttackManager.Services.gameObject.SetActive(true);
        }

        /// <summary>
        /// Every state is handled in both UpdateTime and CursorActivator, so a new value needs a
        /// case in each.
        /// </summary>
        public enum GameplayState
        {
            Paused,
            LevelingUp,
            Playing,
            GameOver
        }
        
    }
}
