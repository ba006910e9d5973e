/*
 * Drives a pooled top-down enemy. OnEnable rebuilds its stats from EnemyData, scaled by the enemy,
 * level and balance managers. Update either picks one of its own movement routines or leaves
 * steering to A* pathfinding, and TakeDamage turns hits into HP loss, damage numbers, run
 * statistics and finally a call to Die. Die disables colliders and movement, pays out rewards on
 * direct kills, and after _removeFromPoolDelay hands the object back to EnemyManager's pool; there
 * OnDisable stops coroutines and the next OnEnable resets the per-life fields. Speed flows one
 * way: RefreshFinalSpeed folds MovementSpeed, MovementSpeedMultiplier and global slows into
 * finalSpeed, which the movement routines and AIPath read.
 */
using System;
using System.Collections;
using System.Linq;
using CalveDex.Managers;
using CalveDex.Manager;
using CalveDex.Utilities;
using Pathfinding;
using Pathfinding.RVO;
using UnityEngine;
using UnityEngine.Events;
using CalveDex.Weapons;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class Enemy : MonoBehaviour, IDamageable
{
    /// <summary>
    /// Selects which handler Update calls each frame; the choice is only consulted while A* AIPath
    /// steering is off, that is when pathfinding is disabled or IsPathfinding is false.
    /// </summary>
    public enum MovementBehavior
    {
        RunTowardsPlayer,
        RunInStraightLine,
        FlyInStraightLine,
        CollisionTurn,
        MoveTowardsSlowly,
        StayBack,
        RunAround,
        StayAway,
        RunTowardsPlayerButKeepDistance,
        MaintainDistance,
    }

    public enum SpawnBehavior
    {
        Door,
        Teleport,
        EdgesOfRoom,
    }
    
    /// <summary>
    /// Amount added to the special attack gauge through AddSpecialAttackFill, only when the enemy
    /// dies from a direct kill.
    /// </summary>
    [SerializeField]
    float _specialGaugeGain = 0.1f;

    #region Editor

    [SerializeField]
    protected EnemyData _data;

    [SerializeField]
    protected LayerMask _layersToCheck;

    [SerializeField]
    private Renderer _renderer;

    /// <summary>
    /// When set and a SpritesDissolve exists, Die calls RemoveFill on it to play the dissolve-out.
    /// </summary>
    [SerializeField]
    bool _playDissolveOutOnDeath = true;
    
    /// <summary>
    /// Seconds Die waits before stopping coroutines, restoring the sprite color and returning the
    /// object to EnemyManager's pool, giving death effects time to play.
    /// </summary>
    [SerializeField]
    float _removeFromPoolDelay = 1f;

    [Header("Events")]
    [SerializeField]
    private UnityEvent _onAttack;
    [SerializeField]
    private UnityEvent _onTakeDamageWhileInvicible;

    #endregion

    #region Behavior Properties

    #region Fields

    /// <summary>
    /// Ray length HandleCollisionTurn casts ahead; any collider inside it flips the enemy around.
    /// </summary>
    [SerializeField]
    private float _turnAroundDistance = 1f;
    [SerializeField]
    protected bool _usePathfinding = true;
    /// <summary>
    /// Seconds between repath requests in Co_UpdatePlayerPosition; a request is skipped while the
    /// Seeker is still busy with the previous one.
    /// </summary>
    [SerializeField]
    protected float _updateTargetPosDelay = .1f;
    /// <summary>
    /// Controls whether Awake looks up a child CircleCollider2D as EnvironmentCollider2D and
    /// whether OnEnable and Die toggle it.
    /// </summary>
    [SerializeField]
    protected bool _collidesWithEnvironment = true;
    /// <summary>
    /// Only positive values act as a cap in TakeDamage; the default of -1 leaves damage uncapped.
    /// </summary>
    [Tooltip("Determines the maximum amount of damage an enemy can take")]
    [SerializeField]
    protected float _damageTakenLimit = -1f;

    /// <summary>
    /// Threshold used by StayAwayFromPlayer and MaintainDistance; StayBackFromPlayer and
    /// RunTowardsPlayerButKeepDistance use a fixed 7 instead.
    /// </summary>
    public float desiredDistance = 7f;
    
    /// <summary>
    /// Seconds between ticks of Co_DealContactDamage while contact lasts.
    /// </summary>
    private float _contactDamageBufferTime = 1f;

    #endregion

    #region Properties

    /// <summary>
    /// Extra factor folded into finalSpeed by RefreshFinalSpeed, which clamps negatives to zero; a
    /// new value only affects movement once RefreshFinalSpeed runs again. OnEnable resets it to 1.
    /// </summary>
    public virtual float MovementSpeedMultiplier { get; set; } = 1f;

    /// <summary>
    /// Length of the hit-sound cooldown; TakeDamage rearms _currentDamageSFXTimer with it on
    /// non-lethal hits and Update counts it down.
    /// </summary>
    protected float _damageSFXTimer = 0.2f;
    protected float _deathSFXDelayTime = 0.1f;

    /// <summary>
    /// Passed to EnemyManager.RemoveEnemy in Die; OnEnable sets it back to true every life.
    /// </summary>
    public bool RemoveFromManagerOnDeath = true;
    
    public bool IsMovingLeft { get; set; } = true;

    #endregion

    #region Status

    /// <summary>
    /// One slot per StatusType, indexed by the enum's int value; ApplyStatus fills slots lazily and
    /// the Status objects are kept and reused across pooled lives.
    /// </summary>
    private Status[] _statuses = new Status[Status.TypeCount];
    
    /// <summary>
    /// Cleared in both OnEnable and OnDisable, so modifiers last one life; TakeDamage runs them in
    /// insertion order, and only when a DamageEnemyInfo is passed.
    /// </summary>
    private readonly System.Collections.Generic.List<EnemyTakeDamageModifier> _takeDamageModifiers = new System.Collections.Generic.List<EnemyTakeDamageModifier>();

    #endregion

    #endregion

    #region Values

    #region Properties

    public EnemyData Data => _data;
    public virtual string Name => _data.Name;
    public virtual int DifficultyRating => _data.DifficultyRating;
    /// <summary>
    /// Every assignment raises OnHpChanged, including each intermediate scaling step in OnEnable
    /// and the clamp in Heal, so listeners can fire several times for one logical change.
    /// </summary>
    public virtual float HP
    {
        get => _hp;
        set
        {
            _hp = value;
            OnHpChanged.Invoke();
        }
    }
    private float _hp;
    /// <summary>
    /// Maximum HP for this life, captured in OnEnable after all scaling; Heal and
    /// HealPercentageOfMaxHealth clamp to it.
    /// </summary>
    [HideInInspector]
    public float InitialHP;
    /// <summary>
    /// Chance in the 0 to 1 range, compared against Random.value in OnDeathBonus, of dropping a
    /// second exp bug.
    /// </summary>
    public float ExtraExpChance { get; set; }
    public virtual float ExpDrop { get; set; }
    public virtual float Damage { get; set; }
    public virtual float ContactDamage { get; set; }
    public virtual float MovementSpeed { get; set; }
    public virtual float Armor { get; set; }
    /// <summary>
    /// Added to the base multiplier of 1 in TakeDamage; OnEnable resets it to 0 and lowers it for
    /// bosses by the nightmare reduction, e.g. a reduction of 25 gives -0.25 and a multiplier of
    /// 0.75.
    /// </summary>
    public float TakeDamageAdditionalPercent { get; set; }

    #endregion

    #region References

    #region Fields

    public CharacterController PlayerRef { get; private set; }

    #endregion

    #region Properties

    public Rigidbody2D Rigidbody2D { get; private set; }

    public SpriteRenderer SpriteRenderer { get; private set; }

    public SpritesDissolve SpritesDissolve { get; private set; }

    public Animator Animator { get; private set; }

    public AudioSource AudioSource { get; private set; }

    public Renderer Renderer => _renderer;
    
    protected Camera Cam { get; private set; }

    public Collider2D HurtboxCollider2D { get; private set; }

    // Used for environment collision detection
    public Collider2D EnvironmentCollider2D { get; private set; }

    public Seeker Seeker { get; private set; }

    #endregion

    #endregion

    #region Units

    #region Fields

    public UnityEvent OnHpChanged;
    public UnityEvent OnDead;

    #endregion

    #region Properties

    /// <summary>
    /// Looks up the first Collider2D on every read, so it follows the collider's current offset at
    /// the cost of a component lookup each time.
    /// </summary>
    public Vector3 CenterPosition =>
        transform.position + (Vector3)GetComponent<Collider2D>().offset;

    public Vector3 CenterLocalPosition =>
        (Vector3)GetComponent<Collider2D>().offset;

    /// <summary>
    /// A counter rather than a flag so overlapping sources can each increment and decrement it; the
    /// enemy stays invincible until every increment is matched.
    /// </summary>
    public bool IsInvincible => _invincibilityCounter > 0;

    public bool IsIdle { get; set; }

    #endregion

    #endregion

    #region General

    #region Fields

    /// <summary>
    /// Static, so the clip is loaded from Resources once and shared by all enemies; the property
    /// below loads it on first use.
    /// </summary>
    private static SFXClip INVICIBLE_ON_HIT_SFX_CLIP;

    #endregion

    #region Properties
    private SFXClip InvicibleOnHitSfxClip
    {
        get
        {
            if (INVICIBLE_ON_HIT_SFX_CLIP == null)
                INVICIBLE_ON_HIT_SFX_CLIP = Resources.Load<SFXClip>("EnemyInvicibleHit");
            return INVICIBLE_ON_HIT_SFX_CLIP;
        }
    }

    public bool hasDodge { get; set; }

    #endregion

    #region Events

    /// <summary>
    /// Raised only for hits that leave HP above zero, carrying the final damage after armor,
    /// multipliers, cap and the minimum of 1.
    /// </summary>
    public event Action<float> TookDamageNoDeath;

    /// <summary>
    /// Not raised by TakeDamage; callers trigger it through CallOnBeforeReceivingDamageFromEnemy.
    /// </summary>
    public event Action OnBeforeReceivingDamaged;

    #endregion    
    #endregion

    #endregion

    #region Movement and Enemy AI

    #region Fields

    /// <summary>
    /// Effective speed read by every movement routine and pushed into AIPath.maxSpeed;
    /// RefreshFinalSpeed is what computes it.
    /// </summary>
    public float finalSpeed;

    public float slowModifier;

    public MovementBehavior movementBehavior;

    public SpawnBehavior spawnBehavior;

    /// <summary>
    /// False during a timed stop or after DisableRunning; Update then only decelerates and skips
    /// movement, status updates and attacks.
    /// </summary>
    protected bool _canRun;

    /// <summary>
    /// Latest successful path from the Seeker; _currentPathWaypoint indexes its vectorPath and
    /// returns to 0 whenever a new path arrives.
    /// </summary>
    protected Path _path;
    protected int _currentPathWaypoint = 0;

    [SerializeField]
    protected bool _overrideGeneralTarget;

    private Coroutine pathfindingRoutine;
    private Coroutine contactRoutine;

    /// <summary>
    /// Optional A* components; when AIPath is set it does the steering, and Update skips its own
    /// movement switch while IsPathfinding is true.
    /// </summary>
    public RVOController RvoController;
    public AIPath AIPath;
    public AIDestinationSetter DestinationSetter;
    public Transform TargetTransform;
    /// <summary>
    /// Set by StartDealingContactDamage and cleared by StopDealingContactDamage;
    /// Co_DealContactDamage loops while it stays true.
    /// </summary>
    private bool _madeContactWithPlayer;

    /// <summary>
    /// Last velocity produced by RunTowardsPlayer; its direction is reused when a new velocity
    /// would exceed the cap.
    /// </summary>
    private Vector2 _previousVelocity;

    #endregion

    #region Properties

    public Path Path => _path;
    public int CurrentPathWaypoint => _currentPathWaypoint;

    /// <summary>
    /// True only when the flag is on, an AstarPath instance is active and this object has a Seeker.
    /// </summary>
    public bool PathfindingEnabled =>
        _usePathfinding && AstarPath.active != null && AstarPath.active.gameObject != null &&
        Seeker != null;
    
    /// <summary>
    /// Holds Time.time from OnEnable; for a boss, Die overwrites it with the elapsed seconds before
    /// reporting the death.
    /// </summary>
    private float _timeAlive = 0f;
    public float TimeAlive => _timeAlive;
    public bool IsPathfinding { get; set; }

    /// <summary>
    /// True when the current character is one of two specific playable characters and the current
    /// special attack is active; TakeDamage then credits kills to the special attack even when the
    /// hit carries no SpecialAttack.
    /// </summary>
    protected bool CertainCharacterSpecialAttackIsActive => (GameplayManager.CurrentCharacter == PlayableCharacter.TEDDYLOBO || GameplayManager.CurrentCharacter == PlayableCharacter.MARK) &&
                                                            SpecialAttackManager.Services.currentSpecialAttack.IsActive;


    #endregion

    #endregion

    #region Initialization

    /// <summary>
    /// Caches component references once per object; pooled reuse goes through OnEnable, so nothing
    /// set here is per-life state.
    /// </summary>
    protected virtual void Awake()
    {
        PlayerRef = CharacterController.Services;

        Rigidbody2D = GetComponent<Rigidbody2D>();

        SpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        // Prefers the SpritesDissolve on the sprite's object, falling back to this object when no
        // child sprite exists.
        SpritesDissolve = SpriteRenderer != null
            ? SpriteRenderer.GetComponent<SpritesDissolve>()
            : GetComponent<SpritesDissolve>();

        Animator = GetComponent<Animator>();

        AudioSource = GetComponent<AudioSource>();

        // This can't be done in the inspector because Instance version does not carry which Collider we need to be modifying
        HurtboxCollider2D = GetComponent<Collider2D>();
        if (_collidesWithEnvironment)
        {
            EnvironmentCollider2D = GetComponentInChildren<CircleCollider2D>();
        }

        Seeker = GetComponent<Seeker>();

        Cam = Camera.main;
    }

    protected virtual void OnEnable()
    {
        if (PlayerRef == null)
        {
            PlayerRef = CharacterController.Services;
        }
        
        // When ran, HP is the max (and current) HP of the enemy
        var bossMultiplier = _data.IsBoss ? 1f : EnemyManager.Services.BasicEnemyMaxHPMultiplier;
        // Example: data HP 100, global modifier 1.5 and basic multiplier 2 give 300, and
        // endless-mode scaling below multiplies again; bosses skip the basic-enemy multiplier.
        HP = _data.HP * EnemyManager.Services.FinalGlobalHPModifier * bossMultiplier;

        if (_data.IsBoss)
        {
            if (LevelManager.Services.ScaleBossEnemyStats)
            {
                HP *= EnemyManager.Services.EndlessModeBossEnemyScaleHPModifier;
            }
        }
        else
        {
            if (LevelManager.Services.ScaleRegularEnemyStats)
            {
                HP *= EnemyManager.Services.EndlessModeRegularEnemyScaleHPModifier;
            }
        }


        // Exp is the data value plus the player's exp gain, a flat addition rather than a
        // multiplier.
        ExpDrop = _data.ExpDrop + GameplayManager.Services.PlayerExpGain;
        Damage = _data.Damage * EnemyManager.Services.FinalGlobalDamageModifier;

        var globalSpeed = CalveDex.Managers.GlobalBalanceParameters.current.globalSpeedMulti;
        var enemySpeedBuff = CalveDex.Managers.GlobalBalanceParameters.current.enemyMoveSpeedMulti;
        // Example: globalSpeedMulti 1.2 and enemyMoveSpeedMulti 0.5 give 0.6, turning data speed 5
        // into 3 before the enemy manager's modifier.
        var totalSpeedBuff = globalSpeed * enemySpeedBuff;
        
        MovementSpeed = _data.MovementSpeed * totalSpeedBuff * EnemyManager.Services.FinalGlobalMovementSpeedModifier;
        MovementSpeedMultiplier = 1f;
        ContactDamage = _data.ContactDamage * EnemyManager.Services.FinalGlobalDamageModifier;

        if (HurtboxCollider2D != null)
        {
            HurtboxCollider2D.enabled = true;
        }
        if (_collidesWithEnvironment && EnvironmentCollider2D != null)
        {
            EnvironmentCollider2D.enabled = true;
        }
        TakeDamageAdditionalPercent = 0f;
        if (_data.IsBoss)
        {
            var nightmareData = CurrentRunNightmareModeData.Get();
            TakeDamageAdditionalPercent -= nightmareData.BossDamageReceiveReductionRank > 0 ? nightmareData.BossDamageReceiveReduction / 100f : 0f;
        }

        // Keeps damage modifiers from a previous life from carrying over.
        _takeDamageModifiers.Clear();
        
        // Captured after every HP multiplier so healing clamps to the scaled maximum.
        InitialHP = HP;

        // Clears the death guard set by Die and OnDisable; without this, TakeDamage, Die,
        // ApplyStatus and Update would treat the reused enemy as dead.
        _isDead = false;

        _invincibilityCounter = 0;
        _canRun = true;
        _isImmobilized = false;

        IsIdle = false;

        RemoveFromManagerOnDeath = true;
        
        if (SpriteRenderer != null)
        {
            SpriteRenderer.color = Color.white;
        }

        // Rebind plus a zero-length Update puts the animator back in its default pose at once, so
        // a reused enemy does not show its previous death or hurt state.
        if (Animator != null)
        {
            Animator.keepAnimatorControllerStateOnDisable = true;
            Animator.Rebind();
            Animator.Update(0f);
        }
        
        
        // Subscribed per life and removed in OnDisable; keeping the pair balanced avoids duplicate
        // handlers on pooled objects.
        GameplayManager.Services.GameStateChanged += OnGameStateChanged;

        // Bosses keep their exact spawn position; other enemies are pushed out of walls and gates
        // first.
        if (!_data.IsBoss)
        {
            AdjustPositionOnSpawn();
        }
        
        if (PathfindingEnabled)
        {
            if (AIPath != null)
            {
                IsPathfinding = true;
                AIPath.enabled = true;
                DestinationSetter.target = PlayerRef.transform;
                // RefreshFinalSpeed at the end of this method recomputes finalSpeed and writes it
                // to AIPath.maxSpeed, replacing this value.
                AIPath.maxSpeed = finalSpeed;
            }
            else if (!_overrideGeneralTarget)
            {
                // The null check stops a second repath coroutine from starting; OnDisable clears
                // the handle so the next life can start one.
                if (pathfindingRoutine == null)
                {
                    pathfindingRoutine = StartCoroutine(Co_UpdatePlayerPosition());
                }
            }

            if (RvoController != null)
            {
                RvoController.enabled = true;
            }
        }

        RefreshFinalSpeed();
        
        // Stores the start time; Die converts it to a duration for bosses.
        _timeAlive = Time.time;
    }

    /// <summary>
    /// Runs when the pool deactivates the object. Marks it dead so late hits and Update do nothing,
    /// ends statuses, and stops all coroutines while nulling the handles that guard restarts, so a
    /// stale check such as contactRoutine != null cannot block the next life.
    /// </summary>
    protected virtual void OnDisable()
    {
        _takeDamageModifiers.Clear();
        
        if (GameplayManager.Services != null)
        {
            GameplayManager.Services.GameStateChanged -= OnGameStateChanged;
        }

        if (pathfindingRoutine != null)
        {
            StopCoroutine(pathfindingRoutine);
            pathfindingRoutine = null;
        }

        if (Rigidbody2D != null)
        {
            Rigidbody2D.velocity = Vector2.zero;
        }

        _isDead = true;
        UnapplyAllStatuses();
        
        StopAllCoroutines();
        contactRoutine = null;
        hurtAnimRoutine = null;
    }

    /// <summary>
    /// Issues one path request toward the player when the Seeker is idle; the result arrives
    /// through OnPathComplete.
    /// </summary>
    private void UpdatePlayerPosition()
    {
        if (PathfindingEnabled && Seeker != null && Seeker.IsDone())
        {
            Seeker.StartPath(transform.position, PlayerRef.GetPlayerPosition(), OnPathComplete);
        }
    }

    /// <summary>
    /// Only one ticking coroutine exists at a time: a repeat call just re-arms the contact flag,
    /// and the running coroutine keeps the damageable and modifier from the call that started it.
    /// </summary>
    public void StartDealingContactDamage(IPlayerDamageable damageable, float damageModifier = 1f)
    {
        _madeContactWithPlayer = true;

        if (contactRoutine != null)
            return;
        
        contactRoutine = StartCoroutine(Co_DealContactDamage(damageable, damageModifier));
    }

    /// <summary>
    /// Only clears the flag; the coroutine sees it on its next loop check after the current wait,
    /// so stopping and restarting within one interval keeps the same coroutine running without an
    /// extra immediate hit.
    /// </summary>
    public void StopDealingContactDamage()
    {
        _madeContactWithPlayer = false;
    }

    /// <summary>
    /// The first tick lands immediately, then one per _contactDamageBufferTime; ticks are skipped
    /// while a SpritesDissolve is still fading in, so a spawning enemy cannot hurt on contact.
    /// Example: contact held 2.5 seconds at the default 1 second gives hits at 0, 1 and 2.
    /// </summary>
    IEnumerator Co_DealContactDamage(IPlayerDamageable damageable, float damageModifier)
    {
        while (_madeContactWithPlayer)
        {
            var validDamageFrame = true;
            
            if (this.SpritesDissolve != null)
            {
                if (!this.SpritesDissolve.doneFadingIn)
                {
                    validDamageFrame = false;
                }
            }

            if (validDamageFrame)
            {
                damageable.TakeDamage(this, ContactDamage * damageModifier, true, false, DamageType.Contact);
            }
            yield return new WaitForSeconds(_contactDamageBufferTime);   
        }

        // Clearing the handle lets the next StartDealingContactDamage start a fresh coroutine.
        contactRoutine = null;
    }
    
    /// <summary>
    /// The fear roll here can kill the enemy on the spot.
    /// </summary>
    public virtual void OnSpawn()
    {
        // Execute fear passive when the enemy first spawns
        FearPassive();
    }

    
    /// <summary>
    /// Updates the enemy on where the player currently is overtime. This is used to determine the path
    /// to take to reach the player.
    /// </summary>
    IEnumerator Co_UpdatePlayerPosition()
    {
        // Loops for the life of the object until OnDisable stops it.
        if (Seeker != null)
        {
            while (true)
            {
                if (Seeker.IsDone())
                {
                    Seeker.StartPath(transform.position, PlayerRef.GetPlayerPosition(), OnPathComplete);
                }

                yield return new WaitForSeconds(_updateTargetPosDelay); // update interval in seconds
            }   
        }
    }

    public void IncrementPathWaypoint()
    {
        _currentPathWaypoint++;
    }

    /// <summary>
    /// Errored paths are dropped so the enemy keeps its previous path; a good path restarts
    /// waypoint following at index 0.
    /// </summary>
    protected void OnPathComplete(Path p)
    {
        if (!p.error)
        {
            _path = p;
            _currentPathWaypoint = 0;
        }
    }

    #endregion

    #region Update and Movement

    /// <summary>
    /// Order matters: a non-playing game state, a knockback immobilization or death returns before
    /// anything else, including status ticks and attacks, and a stopped enemy only decelerates.
    /// Otherwise movement runs, then the hit-sound cooldown, statuses and the attack check.
    /// </summary>
    protected virtual void Update()
    {
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing || _isImmobilized || _isDead)
            return;

        if (!_canRun)
        {
            ApplyStoppingFriction();
            return;
        }

        // Specific movement behavior command
        if (!_usePathfinding || !IsPathfinding)
        {
            // Runs when A* is off or when StopRunning, DisableRunning or Die has paused AIPath
            // steering through IsPathfinding.
            switch (movementBehavior)
            {
                case MovementBehavior.RunTowardsPlayer:
                    RunTowardsPlayerLerp();
                    break;
                case MovementBehavior.RunInStraightLine:
                    RunInStraightLine();
                    break;
                case MovementBehavior.FlyInStraightLine:
                    FlyInStraightLine();
                    break;
                case MovementBehavior.CollisionTurn:
                    HandleCollisionTurn();
                    break;
                case MovementBehavior.MoveTowardsSlowly:
                    MoveTowardsSlowly();
                    break;
                case MovementBehavior.StayBack:
                    StayBackFromPlayer();
                    break;
                case MovementBehavior.RunAround:
                    RunAroundAimlessly();
                    break;
                case MovementBehavior.StayAway:
                    StayAwayFromPlayer();
                    break;
                case MovementBehavior.RunTowardsPlayerButKeepDistance:
                    RunTowardsPlayerButKeepDistance();
                    break;
                case MovementBehavior.MaintainDistance:
                    MaintainDistance();
                    break;
            }
        }

        if (_currentDamageSFXTimer > 0f)
        {
            _currentDamageSFXTimer -= Time.deltaTime;
        }

        UpdateStatuses();

        // The base CanAttack returns false, so Attack only runs in subclasses that override it.
        if (CanAttack())
        {
            Attack();
        }
    }

    // Run towards the Player
    private void RunTowardsPlayer()
    {
        // Stops within 0.2 units and boosts speed up close. Example: at distance 0.5 the modifier
        // is 5 - 0.5 = 4.5, at 1.5 it is 3 - 1.5 = 1.5, and at 2 or more it stays 1.
        var distToPlayer= Vector2.Distance(PlayerRef.GetPlayerPosition(), transform.position);
        if (distToPlayer > 0.2f)
        {
            var runModifier = 1f;

            if (distToPlayer < 1f)
            {
                runModifier = (5f - distToPlayer);
            
            }
            else if (distToPlayer < 2f)
            {
                runModifier = (3f - distToPlayer);
            }

            var speed = (PlayerRef.GetPlayerPosition() - transform.position).normalized;
            Rigidbody2D.velocity = speed * (finalSpeed * 100f * runModifier) * Time.fixedDeltaTime;

            // If the velocity exceeds finalSpeed × 100 × modifier, the previous frame's direction
            // is kept at exactly that cap.
            if (Rigidbody2D.velocity.magnitude > finalSpeed * 100f * runModifier)
            {
                Rigidbody2D.velocity = _previousVelocity.normalized * (finalSpeed * 100f * runModifier);
            }
            
            _previousVelocity = Rigidbody2D.velocity;
        }
        else
        {
            Rigidbody2D.velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// Three modes in priority order: RVO local avoidance when an RVOController exists, else
    /// following the Seeker path waypoint by waypoint, else heading straight at the player. The
    /// path and direct modes move the velocity 20% of the way toward the target each frame instead
    /// of snapping.
    /// </summary>
    public void RunTowardsPlayerLerp()
    {
        var oneDirection = Vector2.zero;
        
        if (PathfindingEnabled && Seeker != null)
        {
            if (RvoController != null)
            {
                RvoController.SetTarget(PlayerRef.GetPlayerPosition(), finalSpeed, finalSpeed);
                var vel = RvoController.CalculateMovementDelta(transform.position, Time.deltaTime);
                Rigidbody2D.MovePosition((Vector3)vel + transform.position);
                return;
            }
            
            // With no path yet, or every waypoint used up, the current velocity is held until
            // OnPathComplete delivers a new path.
            if (_path == null || _currentPathWaypoint >= _path.vectorPath.Count)
            {
                return;
            }
            
            oneDirection = (Vector2)(_path.vectorPath[_currentPathWaypoint] - transform.position);
            // Within 0.3 units a waypoint counts as reached; the index advances and velocity is
            // left unchanged until the next frame.
            if (oneDirection.magnitude < 0.3f)
            {
                _currentPathWaypoint++;
                return;
            }
                
            oneDirection.Normalize();
            Rigidbody2D.velocity = Vector2.Lerp(Rigidbody2D.velocity, oneDirection * finalSpeed, .2f);
        }
        else
        {
            var distToPlayer = Vector2.Distance(PlayerRef.GetPlayerPosition(), transform.position);
            // Inside 0.2 units the target velocity is zero, so the Lerp brakes the enemy toward a
            // stop.
            oneDirection = distToPlayer > .2f ? (Vector2)(PlayerRef.GetPlayerPosition() - transform.position).normalized : Vector2.zero;
            oneDirection.Normalize();
            
            Rigidbody2D.velocity = Vector2.Lerp(Rigidbody2D.velocity, oneDirection * finalSpeed, .2f);
        }
    }

    // Run in one direction (almost like a bullet basically)
    private void RunInStraightLine()
    {
        // Moves along local right or left at finalSpeed, bouncing off the horizontal camera edges
        // and off obstacles just ahead.
        Rigidbody2D.velocity = (IsMovingLeft ? -transform.right : transform.right) * finalSpeed;

        var bottomLeftCorner = Cam.ViewportToWorldPoint(new Vector3(0, 0, Cam.nearClipPlane));
        
        // Past the left camera edge only a left-moving enemy flips; the early return skips the
        // obstacle probe for that frame.
        if (transform.position.x < bottomLeftCorner.x)
        {
            if (IsMovingLeft)
            {
                SpriteRenderer.flipX = true;
                IsMovingLeft = false;
            }

            return;
        }

        var topRightCorner = Cam.ViewportToWorldPoint(new Vector3(1, 1, Cam.nearClipPlane));
        
        if (transform.position.x > topRightCorner.x)
        {
            if (!IsMovingLeft)
            {
                SpriteRenderer.flipX = false;
                IsMovingLeft = true;
            }

            return;
        }

        // Probes a small circle just ahead of the center in the travel direction.
        var offsetDirection = IsMovingLeft ? -transform.right * .075f : transform.right * .075f;
        var colliders = Physics2D.OverlapCircleAll(CenterPosition + offsetDirection, 0.15f, _layersToCheck);
        foreach(var collider in colliders)
        {
            // Skips this enemy's own hurtbox and the collider it last bounced off, which is
            // ignored for 0.5 seconds so it does not flip back and forth on the same collider.
            if (collider == HurtboxCollider2D)
                continue;

            if (collider == _prevCollided)
                continue;

            // Non-enemy colliders always qualify; another enemy only causes a turn when its
            // horizontal direction differs from this one's, and since Mathf.Sign returns 1 for
            // zero a still enemy counts as moving right.
            if (!collider.TryGetComponent<Enemy>(out var otherEnemy) || Mathf.Sign(otherEnemy.Rigidbody2D.velocity.x) < 0 != IsMovingLeft)
            {
                // A player hit deals Damage at most once per 0.5 seconds and only within 10 units;
                // on cooldown or out of range the player collider is skipped without turning.
                if (collider.TryGetComponent<IPlayerDamageable>(out var player))
                {
                    if (!_collidedWithPlayer)
                    {
                        if (((Vector2)transform.position - player.CenterPosition).magnitude < 10f)
                        {
                            player.TakeDamage(this, Damage, true, false, DamageType.Contact);
                            _collidedWithPlayer = true;
                            StartCoroutine(Co_DelayNextAvailablePlayerCollision());
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }

                if (IsMovingLeft)
                {
                    SpriteRenderer.flipX = true;
                    IsMovingLeft = false;
                }
                else
                {
                    SpriteRenderer.flipX = false;
                    IsMovingLeft = true;
                }

                if (_colliderRoutine != null)
                {
                    StopCoroutine(_colliderRoutine);
                }

                // Restarting replaces the remembered collider with the newest one.
                _colliderRoutine = StartCoroutine(Co_TrackPreviouslyHitCollider(collider));

                // At most one turn per frame, from the first qualifying collider.
                break;
            }
        }
    }

    private Coroutine _colliderRoutine = null;
    private Collider2D _prevCollided = null;

    IEnumerator Co_TrackPreviouslyHitCollider(Collider2D hitCollider)
    {
        _prevCollided = hitCollider;
        yield return new WaitForSeconds(.5f);
        _prevCollided = null;
    }
    
    private bool _collidedWithPlayer = false;
    
    IEnumerator Co_DelayNextAvailablePlayerCollision()
    {
        yield return new WaitForSeconds(.5f);
        _collidedWithPlayer = false;
    }
    
    // Move forward in the direction you are facing
    private void FlyInStraightLine()
    {
        // Travels along local right at finalSpeed with no steering; the direction comes only from
        // the transform's rotation.
        Rigidbody2D.velocity = transform.right * finalSpeed;
    }

    // Turn around when running into an environment tileset
    private void HandleCollisionTurn()
    {
        Rigidbody2D.velocity = transform.right * finalSpeed;

        // The ray has no layer mask, so any collider within _turnAroundDistance triggers the turn;
        // a 180-degree turn around Y reverses transform.right, which the next frame's velocity
        // follows.
        var raycastForHit = Physics2D.Raycast(transform.position, transform.right, _turnAroundDistance);
        if (raycastForHit.collider != null)
        {
            transform.Rotate(0, 180, 0);
        }
    }

    // Slow Movement that goes towards Player
    private void MoveTowardsSlowly()
    {
        // Moves at half of finalSpeed per second, and MoveTowards never overshoots the player's
        // position.
        Rigidbody2D.MovePosition(Vector2.MoveTowards(transform.position, PlayerRef.GetPlayerPosition(), finalSpeed * Time.deltaTime / 2f));
    }

    // Stay back from Player
    private void StayBackFromPlayer()
    {
        var distToPlayer = Vector2.Distance(transform.position, PlayerRef.GetPlayerPosition());
        // Retreats straight away inside a fixed 7 units; farther out it only bleeds off existing
        // velocity.
        if (distToPlayer < 7f)
        {
            Rigidbody2D.velocity = (PlayerRef.GetPlayerPosition() - transform.position).normalized * -finalSpeed;
        }
        else
        {
            if (Rigidbody2D.velocity.magnitude > 0f)
            {
                ApplyStoppingFriction();
            }
        }
    }

    // Stay Away from Player
    public void StayAwayFromPlayer()
    {
        var distToPlayer = Vector2.Distance(transform.position, PlayerRef.GetPlayerPosition());
        // Same as StayBackFromPlayer, with the configurable desiredDistance as the threshold.
        if (distToPlayer < desiredDistance)
        {
            Rigidbody2D.velocity = (PlayerRef.GetPlayerPosition() - transform.position).normalized * -finalSpeed;
        }
        else
        {
            if (Rigidbody2D.velocity.magnitude > 0f)
            {
                ApplyStoppingFriction();
            }
        }
    }

    public void MaintainDistance()
    {
        Vector2 playerPos = PlayerRef.GetPlayerPosition() - transform.position;
        float distance = playerPos.magnitude;
       
        Vector2 direction = Vector2.zero;

        if (distance <= desiredDistance) {
            direction = playerPos.normalized;
        } else {
            direction = (transform.position - PlayerRef.GetPlayerPosition()).normalized;
        }

        Rigidbody2D.velocity = direction * finalSpeed;
    }

    // Run around without any specific direction
    private void RunAroundAimlessly()
    {
        // Within 5 units it charges the player using the close-range boost of RunTowardsPlayer.
        var distToPlayer = Vector2.Distance(PlayerRef.GetPlayerPosition(), transform.position);
        if (distToPlayer < 5f)
        {
            RunTowardsPlayer();
        }
        else
        {
            transform.Rotate(0f, Random.Range(0, 360), 0f);
            Rigidbody2D.velocity = transform.forward * finalSpeed;
        }
    }

    // Run towards player but keep distance
    private void RunTowardsPlayerButKeepDistance()
    {
        var distToPlayer = Vector2.Distance(PlayerRef.GetPlayerPosition(), transform.position);
        // Retreats inside 7 units and charges with RunTowardsPlayer beyond that, so the enemy
        // moves back and forth around that ring.
        if (distToPlayer < 7f)
        {
            Rigidbody2D.velocity = (PlayerRef.GetPlayerPosition() - transform.position).normalized * -finalSpeed;
        }
        else
        {
            RunTowardsPlayer();
        }
    }

    #endregion

    #region Damage and Take Damage
    
    /// <summary>
    /// HP is clamped to InitialHP after adding.
    /// </summary>
    public void Heal(float value)
    {
        HP += value;

        if (HP > InitialHP)
        {
            HP = InitialHP;
        }
    }
    
    /// <summary>
    /// percent is a fraction of InitialHP: 0.25 on a 200 HP enemy heals 50, still clamped to
    /// InitialHP.
    /// </summary>
    public void HealPercentageOfMaxHealth(float percent)
    {
        HP += InitialHP * percent;

        if(HP > InitialHP)
        {
            HP = InitialHP;
        }
    }

    /// <summary>
    /// Take damage and reduce Hp from incoming damage
    /// </summary>
    /// <param name="value"> The amount of damage taken before reduction </param>
    public float TakeDamage(float value, DamageEnemyInfo damageInfo = null)
    {
        // Inactive or dead enemies, invincible ones and non-playing game states reject the hit
        // with a return of 0, the invincible case still firing its event and sound; these checks
        // come first, so rejected hits spawn no effect or damage number.
        if (!gameObject.activeInHierarchy)
        {
            return 0f;
        }
        
        if (_isDead)
        {
            return 0f;
        }

        if (IsInvincible)
        {
            _onTakeDamageWhileInvicible?.Invoke();

            AudioManager.Services.PlaySfx(InvicibleOnHitSfxClip);
            
            return 0f;
        }

        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
        {
            return 0f;
        }

        VisualEffectsManager.Services.SpawnVisualEffect("EnemyHit", transform.position, Quaternion.identity, Vector3.one);
        
        PlayHurtReactionAndSound();
        
        var previousHP = HP;

        var bonusDamageMultiplier = 0f;
        // With a DamageEnemyInfo, the registered modifiers may change it in place and its
        // DamageAmount then replaces the value argument; a missing DamageMultiplier counts as 0
        // extra.
        if (damageInfo != null)
        {
            foreach (var modifier in _takeDamageModifiers)
            {
                modifier.Apply(damageInfo);
            }
            
            bonusDamageMultiplier = damageInfo.DamageMultiplier ?? 0f;
            
            value = damageInfo.DamageAmount;
        }

        // Example: value 20, Armor 5, TakeDamageAdditionalPercent -0.25 and bonus 0.5 give (20 -
        // 5) × 1.25 = 18.75. Negatives are floored at 0, the positive cap applies next, then a
        // floor of 1, so every accepted hit removes at least 1 HP even when armor exceeds it.
        float damageReducedByArmor = value - Armor;
        
        var damageReductionMultiplier = 1 + TakeDamageAdditionalPercent + bonusDamageMultiplier;

        // Special attack hits add the gameplay manager's special attack multiplier on top.
        if (damageInfo?.SpecialAttack != null)
        {
            damageReductionMultiplier += GameplayManager.Services.SpecialAttackDamageMultiplier;
        }
        
        float finalDamage = Mathf.Max(damageReducedByArmor * damageReductionMultiplier, 0);

        if (_damageTakenLimit > 0)
        {
            finalDamage = Mathf.Min(finalDamage, _damageTakenLimit);
        }
        
        finalDamage = Mathf.Max(finalDamage, 1);
        
        HP -= finalDamage;
        // The weapon is credited only with HP actually removed: an enemy at 10 HP hit for 25
        // credits 10.
        if (damageInfo != null)
        {
            float actualHP = Mathf.Max(0, HP);
            float actualDamage = Mathf.Abs(previousHP - actualHP);
            Weapon weapon = damageInfo.Weapon;
            if (weapon != null)
            {
                weapon.DealtDamage += actualDamage;
            }
        }

        var wasCrit = false;
        
        if (damageInfo != null)
        {
            wasCrit = damageInfo.WasCrit;
        }
        
        GameplayManager.Services.damageNumberPool.SpawnDamageNumber(finalDamage, transform, wasCrit);
        
        // Die runs before the statistics update; its _isDead guard makes any later call a no-op.
        if (HP <= 0) // Enemy died because of this attack
        {
            Die(directKill: true);

            if (damageInfo?.SpecialAttack != null || CertainCharacterSpecialAttackIsActive)
            {
                var enemiesDefeated = 1;

                // Familiar kills during that special attack still add damage but count 0 enemies.
                if (CertainCharacterSpecialAttackIsActive)
                {
                    //if this is from the familiar, dont count it as a new enemy killed, just count the damage 
                    var fromFamiliar = damageInfo?.Familiar != null;
                    if (fromFamiliar)
                    {
                        enemiesDefeated = 0;
                    }
                }
                    

                var data = CurrentRunTransientData.Get();
                data.enemiesDefeatedBySpecialAttack.Value += enemiesDefeated;
                data.IncreaseSpecialDefeated(enemiesDefeated);
            }
        }
        else
        {
            // Rearms the hit-sound cooldown only after it has run out.
            if (_currentDamageSFXTimer <= 0f)
            {
                _currentDamageSFXTimer = _damageSFXTimer;
            }
            
            TookDamageNoDeath?.Invoke(finalDamage);
        }

        // Returns the incoming value when the enemy survives; on a kill the overflow below zero is
        // taken off, e.g. value 30 leaving HP at -5 returns 25. Here value is already DamageAmount
        // when info was passed.
        var overkillDamageAmount = HP > 0f ? value : value + HP;
        
        if (damageInfo?.SpecialAttack != null)
        {
            var data = CurrentRunTransientData.Get();
            data.damageDealtUsingSpecialAttack.Value += finalDamage;
            data.IncreaseSpecialAttackDamageDealt(overkillDamageAmount);
        }
        
        return overkillDamageAmount;
    }

    /// <summary>
    /// Modifiers stay until the next OnEnable or OnDisable clears the list.
    /// </summary>
    public void AddTakeDamageModifier(EnemyTakeDamageModifier takeDamageModifier)
    {
        _takeDamageModifiers.Add(takeDamageModifier);
    }

    public void CallOnBeforeReceivingDamageFromEnemy()
    {
        OnBeforeReceivingDamaged?.Invoke();
    }

    /// <summary>
    /// Randomizes the instant kill roll
    /// </summary>
    /// <returns> True or False if this enemy was instakilled </returns>
    private bool SuccessfullyInstaKill()
    {
        // Random.value lies in the range 0 to 1 inclusive, so a bonus of 0.05 succeeds about 5% of
        // the time and 1 always succeeds.
        return Random.value <= GameplayManager.Services.InstaDeathChanceBonus;
    }
    #endregion

    #region Death and Die Effects

    /// <summary>
    /// Death guard read by TakeDamage, Die, Update, Knockback and ApplyStatus; set by Die and
    /// OnDisable, cleared by OnEnable.
    /// </summary>
    public bool _isDead = false;

    /// <summary>
    /// directKill false skips OnDeathBonus and the kill-counter update; every other teardown step
    /// still runs.
    /// </summary>
    public virtual void Die(bool directKill = true)
    {
        if (_isDead)
        {
            return;
        }

        _isDead = true;

        UnapplyAllStatuses();

        // Objects carrying RareBugSkeleton are not removed from EnemyManager here.
        var component = gameObject.GetComponent<RareBugSkeleton>();
        if (!component)
        {
            EnemyManager.Services.RemoveEnemy(this, RemoveFromManagerOnDeath);
        }

        if (_playDissolveOutOnDeath && this.SpritesDissolve != null)
        {
            this.SpritesDissolve.RemoveFill();
        }

        if (Rigidbody2D != null)
        {
            Rigidbody2D.velocity = Vector2.zero;
        }

        // Only the IsPathfinding flag is cleared; the AIPath component itself stays enabled.
        if (AIPath != null)
        {
            IsPathfinding = false;
        }

        if (RvoController != null)
        {
            RvoController.enabled = false;
        }

        if (HurtboxCollider2D != null)
        {
            HurtboxCollider2D.enabled = false;
        }

        if (_collidesWithEnvironment && EnvironmentCollider2D != null)
        {
            EnvironmentCollider2D.enabled = false;
        }

        // Boss rewards run only when this object is the manager's current boss. Integer
        // Random.Range excludes the upper bound, so 5 to 7 money bags spawn within 1 unit of the
        // body.
        if (Data.IsBoss && EnemyManager.Services.Boss == this)
        {
            var rand = Random.Range(5, 8);
            for (var i = 0; i < rand; i++)
            {
                CollectiblesManager.Services.SpawnMoneyBags(transform.position + GetRandomVector3(1f));
            }

            // Turns the start time stored in OnEnable into seconds alive.
            _timeAlive = (Time.time - _timeAlive);
            GameplayManager.Services.OnBossDeath(Data.UniqueId, _timeAlive);
        }
        
        OnDead?.Invoke();

        VisualEffectsManager.Services.SpawnVisualEffect("EnemyDeath", transform.position, Quaternion.identity,
            new Vector3(.2f, .2f, .2f));

        // The death sound is skipped during GameOver.
        if (AudioManager.Services != null && GameplayManager.Services.GameState != GameplayManager.GameplayState.GameOver)
        {
            AudioManager.Services.PlaySfx("EnemyDeath", AudioManager.Services.EnemySoundEffectsList, AudioSource,
                _deathSFXDelayTime);
        }

        if (directKill)
        {
            OnDeathBonus();
            GameplayUIManager.Services.UpdatedEnemiesKilledCounter(CurrentRunTransientData.Get().enemiesKilledCount.Values.Sum());
        }
        
        // Deferred so dissolve, effects and sound can play; the callback stops every coroutine,
        // clears the hurt-color and bounce handles so the next life can start them, and restores
        // white before pooling.
        Delay.RunLater(this, _removeFromPoolDelay, (() =>
        {
            StopAllCoroutines();

            _hurtColorRoutine = null;
            _colliderRoutine = null;

            if (SpriteRenderer != null)
            {
                SpriteRenderer.color = Color.white;
            }
            
            EnemyManager.Services.ReturnToPool(this);
        }));
    }

    #endregion

    #region Other Effects and Functions

    /// <summary>
    /// When true, the hurt trigger fires at most once per 2.5 to 4 seconds.
    /// </summary>
    protected bool useHurtAnimCooldown;
    private Coroutine hurtAnimRoutine;

    /// <summary>
    /// Dead enemies ignore knockback; the coroutine does the work.
    /// </summary>
    public void Knockback(in Vector2 force, float duration)
    {
        if (_isDead)
        {
            return;
        }
        
        StartCoroutine(Co_Knockback(force, duration));
    }

    IEnumerator Co_Knockback(Vector2 force, float duration)
    {
        // Bodies with mass above 100 are not knocked back at all. The push is spread over
        // duration: force (200, 0) over 0.5 seconds gives velocity (4, 0). While immobilized
        // Update returns early, so no movement code overwrites the push.
        if (Rigidbody2D.mass <= 100)
        {
            StopRunning(duration);

            Rigidbody2D.velocity = (force / 100f / duration);

            // Immobilize the enemy after knockback (to stop unintended movement)
            _isImmobilized = true;
            
            yield return new WaitForSeconds(duration);
            
            _isImmobilized = false;   
        }
    }

    private IEnumerator HurtAnimRoutineWithCooldown()
    {
        Animator.SetTrigger("takeDamage");

        // The random extra 0 to 1.5 seconds staggers hurt animations across enemies.
        yield return new WaitForSeconds(2.5f + Random.Range(0f, 1.5f));

        hurtAnimRoutine = null;
    }

    /// <summary>
    /// Called on every accepted hit; a running color flash is not restarted.
    /// </summary>
    protected void PlayHurtReactionAndSound()
    {
        if (CanPlayHurtAnimation())
        {
            if (useHurtAnimCooldown)
            {
                hurtAnimRoutine = StartCoroutine(HurtAnimRoutineWithCooldown());
            }
            else
            {
                Animator.SetTrigger("takeDamage");
            }
        }

        if (_hurtColorRoutine == null)
        {
            _hurtColorRoutine = StartCoroutine(Co_ShiftSpriteColorForHurtReaction());
        }
        
        if (AudioManager.Services != null)
        {
            AudioManager.Services.PlaySfx("EnemyHit", AudioManager.Services.EnemySoundEffectsList, AudioSource, 0f);
        }
    }

    /// <summary>
    /// Virtual so subclasses can add conditions; the base version blocks only while the cooldown
    /// coroutine runs.
    /// </summary>
    protected virtual bool CanPlayHurtAnimation()
    {
        if (useHurtAnimCooldown && hurtAnimRoutine != null)
        {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Tints the Sprite red and lerps it back to its normal color over time
    /// </summary>
    IEnumerator Co_ShiftSpriteColorForHurtReaction()
    {
        if (SpriteRenderer == null)
        {
            yield break;
        }

        // Green and blue drop to 0, giving a red tint, and climb back to 1 over 0.5 seconds; red
        // and alpha are untouched.
        float currentColorTimer = 0f;
        float startValue = 0f;
        float endValue = 1f;
        while (currentColorTimer < 0.5f)
        {
            currentColorTimer += Time.deltaTime;

            var colorValue = Mathf.Lerp(startValue, endValue, currentColorTimer / 0.5f);

            var newColor = SpriteRenderer.color;
            
            newColor.g = colorValue;
            newColor.b = colorValue;

            SpriteRenderer.color = newColor;

            yield return null;
        }
        _hurtColorRoutine = null;
    }
    
    private Coroutine _hurtColorRoutine = null;
    private Coroutine _invincibilityColorRoutine = null;

    /// <summary>
    /// Lerps the Sprite to lighter/darker alpha color over time
    /// </summary>
    /// <param name="invincibilityOn"> Whether the value is to turn invincibility on/off </param>
    public void TriggerShiftSpriteColorForInvincibility(bool invincibilityOn)
    {
        // Stopping the previous fade lets a new call take over at once; the new fade starts from
        // its fixed start value, so alpha can jump.
        if (_invincibilityColorRoutine != null)
        {
            StopCoroutine(_invincibilityColorRoutine);
        }
        _invincibilityColorRoutine = StartCoroutine(Co_ShiftSpriteColorForInvincibility(invincibilityOn));
    }

    /// <summary>
    /// Lerps the Sprite to lighter/darker alpha color over time
    /// </summary>
    /// <param name="invincibilityOn"> Whether the value is to turn invincibility on/off </param>
    IEnumerator Co_ShiftSpriteColorForInvincibility(bool invincibilityOn)
    {
        // Alpha fades from 1 to 0.3 when turning on and from 0.3 to 1 when turning off, over 0.25
        // seconds; neither direction changes _invincibilityCounter.
        float currentColorTimer = 0f;
        float startValue = invincibilityOn ? 1f : 0.3f;
        float endValue = invincibilityOn ? 0.3f : 1f;
        while (currentColorTimer < 0.25f)
        {
            currentColorTimer += Time.deltaTime;

            var colorValue = Mathf.Lerp(startValue, endValue, currentColorTimer / 0.25f);

            var newColor = SpriteRenderer.color;
            
            newColor.a = colorValue;

            SpriteRenderer.color = newColor;

            yield return null;
        }
        _invincibilityColorRoutine = null;
    }

    /// <summary>
    /// Ignored on inactive objects or when already stopped, so overlapping stops do not extend each
    /// other.
    /// </summary>
    public void StopRunning(float duration)
    {
        if (gameObject.activeSelf)
        {
            if (_canRun)
            {
                StartCoroutine(Co_StopRunning(duration));
            }
        }
    }
    
    /// <summary>
    /// An open-ended stop that lasts until ResumeRunning; both methods return early when already in
    /// the requested state.
    /// </summary>
    public void DisableRunning()
    {
        if (!_canRun)
        {
            return;
        }
        IsIdle = true;
        _canRun = false;

        if (Animator != null)
        {
            Animator.SetBool("isRunning", false);   
        }

        if (AIPath != null)
        {
            IsPathfinding = false;
        }
        
        if (Rigidbody2D != null)
        {
            Rigidbody2D.velocity = Vector2.zero;  
        }
    }

    /// <summary>
    /// Recomputes finalSpeed so slows applied while stopped take effect on resume.
    /// </summary>
    public void ResumeRunning()
    {
        if (_canRun)
        {
            return;
        }

        IsIdle = false;
        _canRun = true;

        if (AIPath != null)
        {
            IsPathfinding = true;
        }
        
        RefreshFinalSpeed();

        if (Animator != null)
        {
            Animator.SetBool("isRunning", true);   
        }
    }

    /// <summary>
    /// Zeroes velocity and pauses AIPath steering through IsPathfinding for duration, then restores
    /// the flag, recomputes speed and allows running again.
    /// </summary>
    IEnumerator Co_StopRunning(float duration)
    {
        _canRun = false;

        if (Rigidbody2D != null)
        {
            Rigidbody2D.velocity = Vector2.zero;
        }

        if (AIPath != null)
        {
            IsPathfinding = false;
        }
        
        yield return new WaitForSeconds(duration);

        if (AIPath != null)
        {
            IsPathfinding = true;
        }
        
        RefreshFinalSpeed();

        _canRun = true;
    }

    /// <summary>
    /// Offset in the XY plane with each axis within plus or minus offset and z fixed at 0.
    /// </summary>
    private Vector3 GetRandomVector3(float offset)
    {
        return new Vector3(Random.Range(-offset, offset), Random.Range(-offset, offset), 0f);
    }

    /// <summary>
    /// Bonus effects to give on death like spawning items
    /// </summary>
    private void OnDeathBonus()
    {
        // Runs only for direct kills, from Die.
        GameplayManager.Services.ResetSpecialAttackCountdowns();

        if (CollectiblesManager.Services != null)
        {
            // Drops are placed at a fixed z of 10 at the enemy's XY position.
            CollectiblesManager.Services.SpawnCollectible(new Vector3(transform.position.x, transform.position.y, 10f));
            
            CollectiblesManager.Services.SpawnExpBug(ExpDrop, new Vector3(transform.position.x, transform.position.y, 10));
            
            if (Random.value < ExtraExpChance)
            {
                CollectiblesManager.Services.SpawnExpBug(ExpDrop, new Vector3(transform.position.x, transform.position.y, 10));
            }
        }

        GameplayManager.Services.AddSpecialAttackFill(_specialGaugeGain);

        CurrentRunTransientData.Get().OnEnemyDefeated(this);

        CurrentRunTransientData.Get().OnEnemyDefeatedWithCharacter(this);
        
        CurrentRunTransientData.Get().IncreaseWeaponDefeated(1);
    }

    public virtual void Attack()
    {
        _onAttack?.Invoke();
    }
    
    /// <summary>
    /// Subclasses override this together with Attack; Update calls Attack on each frame this
    /// returns true.
    /// </summary>
    protected virtual bool CanAttack()
    {
        return false;
    }
    
    #endregion

    #region GameplayManager Events

    /// <summary>
    /// On GameOver the body stops and AIPath speed is zeroed; other states are ignored here, since
    /// Update already idles whenever the state is not Playing.
    /// </summary>
    private void OnGameStateChanged(GameplayManager.GameplayState value)
    {
        if (value == GameplayManager.GameplayState.GameOver)
        {
            if (Rigidbody2D != null)
            {
                Rigidbody2D.velocity = Vector2.zero;
            }

            if (AIPath != null)
            {
                AIPath.maxSpeed = 0f;
            }
        }
    }

    #endregion

    #region Unity Editor

    /// <summary>
    /// Editor fill-in that finds the first Renderer in children, inactive ones included, when none
    /// is assigned.
    /// </summary>
    private void OnValidate()
    {
        if (_renderer == null)
        {
            _renderer = GetComponentInChildren<Renderer>(true);
        }
    }

    #endregion

    #region Pathfinding AI

    /// <summary>
    /// Closest point on the hurtbox to a world position; a position inside the collider is returned
    /// as is.
    /// </summary>
    public Vector2 GetClosestPoint(in Vector2 worldPosition)
    {
        return HurtboxCollider2D.ClosestPoint(worldPosition);
    }
    
    /// <summary>
    /// Runs for non-bosses on enable. If a 0.25-radius circle at the center overlaps Environment or
    /// Gate, it probes farther along the line toward the player in 0.5-unit steps, at most 500
    /// probes, then moves by the radius; the radius grows once more after each probe, so a first
    /// clear probe at 0.5 moves the enemy 1.0.
    /// </summary>
    private void AdjustPositionOnSpawn()
    {
        float circleRadius = 0.5f;
        float circleStep = 0.5f;

        Vector2 circlePos = CenterPosition;

        LayerMask mask = LayerMask.GetMask("Environment") | LayerMask.GetMask("Gate");

        Collider2D[] colliders = Physics2D.OverlapCircleAll(circlePos, 0.25f ,mask);

        Vector2 direction = (Vector2)PlayerRef.transform.position - circlePos;

        if (colliders.Length > 0)
        {
            bool colliding = true;

            int i = 0;
            do
            {
                colliding = Physics2D.OverlapCircleAll(circlePos + (direction.normalized * circleRadius) , 0.25f,mask).Length != 0;
                i++;
                circleRadius += circleStep;
            
            } while (colliding && i < 500);

            transform.position += (Vector3)(direction.normalized * circleRadius);
        }
    }

    #endregion

    #region Status Management

    /// <summary>
    /// Ignored when dead. First use creates the status through StatusManager and starts it; later
    /// an inactive status restarts, an active refreshable one is refreshed, and an active
    /// non-refreshable one is left alone.
    /// </summary>
    public void ApplyStatus(StatusType type)
    {
        if (_isDead) return;

        var currentStatus = _statuses[(int)type];
        if (currentStatus == null)
        {
            int index = (int)type;
            _statuses[index] = StatusManager.Services.CreateStatus(type, this);
            _statuses[index].Start();
            return;
        }

        if (!currentStatus.IsActive)
        {
            currentStatus.Start();
        }
        else
        {
            if (currentStatus.IsRefreshable)
            {
                currentStatus.Refresh();
            }
        }
    }
    
    /// <summary>
    /// These helpers do nothing for a status that was never applied, since its slot is still null.
    /// </summary>
    public void ResetEnemyStatus(StatusType type)
    {
        Status status = _statuses[(int)type];
        status?.Reset();
    }

    public void UpgradeStatus(StatusType type)
    {
        Status status = _statuses[(int)type];
        status?.Upgrade();
    }

    public void UnapplyStatus(StatusType type)
    {
        _statuses[(int)type]?.End();
    }

    /// <summary>
    /// Called from Die and OnDisable so status effects end with the enemy's life.
    /// </summary>
    public void UnapplyAllStatuses()
    {
        foreach (var status in _statuses)
        { 
            status?.End(); 
        }
    }

    /// <summary>
    /// Calls Update on every created status each frame, whether active or not; each Status decides
    /// what that means.
    /// </summary>
    protected void UpdateStatuses()
    {
        foreach (var status in _statuses)
        { 
            status?.Update(); 
        }
    }

    #endregion

    #region Passive Skills None Weapon/Mulit-Weapon Based

    /// <summary>
    /// Fear Passive: Chance to Instakill
    /// </summary>
    private void FearPassive()
    {
        // Bosses, enemies marked unkillable on spawn and runs without the Fear talent skip the
        // roll.
        if (_data.IsBoss)
        {
            return;
        }

        if (_data.IsUnkillableOnSpawn)
        {
            return;
        }
        
        if (!TalentsManager.Services.HasTalent("Fear"))
        {
            return;
        }
        
        //Instakill Gamble
        if (SuccessfullyInstaKill())
            Die(true);
    }

    #endregion

    /// <summary>
    /// Reapply Enemy stat Update
    /// </summary>
    public void RefreshFinalSpeed()
    {
        // Example: EnemySlowModifiers 0.2 plus a basic slow of 0.1 gives 0.3, so MovementSpeed 4
        // with multiplier 1 becomes 4 × 0.7 = 2.8; slows adding up to 1 or more bring the speed to
        // 0.
        float slowMultiplier = GameplayManager.Services != null ? GameplayManager.Services.EnemySlowModifiers : 0f;
        slowMultiplier += _data.IsBoss ? 0f : GameplayManager.Services.BasicEnemyMovementSpeedSlowModifier;
        float movementSpeedMultiplierFromTalent = Mathf.Max(1f - slowMultiplier, 0f);
        float movementSpeedMultiplier = Mathf.Max(MovementSpeedMultiplier, 0);
        
        finalSpeed = MovementSpeed * movementSpeedMultiplier * movementSpeedMultiplierFromTalent;
        
        if (LevelManager.Services != null && LevelManager.Services.ScaleRegularEnemyStats)
        {
            finalSpeed *= LevelManager.Services.CalculatedRegularEnemySpeedScaleValue;
        }

        if (AIPath != null)
        {
            AIPath.maxSpeed = finalSpeed;
        }
    }

    /// <summary>
    /// Callers must pair each increment with a decrement; OnEnable resets the count to 0.
    /// </summary>
    public void IncrementInvincibilityCounter(int value = 1) => _invincibilityCounter += value;
    public void DecrementInvincibilityCounter(int value = 1) => _invincibilityCounter -= value;
    
    int _invincibilityCounter;
    
    /// <summary>
    /// Default lerp rate for ApplyStoppingFriction; SetStoppingDeceleration overrides it per
    /// instance.
    /// </summary>
    public static readonly float STOPPING_DECELERATION = 6f;
    
    /// <summary>
    /// Set during knockback; Update returns before doing anything while it is true, and OnEnable
    /// clears it.
    /// </summary>
    protected bool _isImmobilized;

    protected bool _isTinted;
    
    /// <summary>
    /// Disables extra run input 
    /// </summary>
    public void DisableActivity()
    {
        Animator.SetBool("isRunning", false);

        if (AIPath != null)
        {
            IsPathfinding = false;
        }
        
        // Disabling the component stops Update and also triggers OnDisable, which marks the enemy
        // dead, ends statuses and stops its coroutines.
        enabled = false;
        IsIdle = true;
    }

    public void ApplyStoppingFriction()
    {
        if (Rigidbody2D != null)
        {
            // The Lerp factor is rate × deltaTime: at 6 and 60 frames per second each frame
            // removes 10% of the remaining velocity.
            Rigidbody2D.velocity = Vector2.Lerp(Rigidbody2D.velocity, Vector2.zero, _stoppingDeceleration * Time.deltaTime);    
        }
    }

    public void ResetStoppingDecelerationToDefault()
    {
        _stoppingDeceleration = STOPPING_DECELERATION;
    }

    public void SetStoppingDeceleration(float value) => _stoppingDeceleration = value;
    /// <summary>
    /// Per instance and not reset by OnEnable, so a changed value survives pooling until
    /// ResetStoppingDecelerationToDefault is called.
    /// </summary>
    public float _stoppingDeceleration = STOPPING_DECELERATION;

    /// <summary>
    /// Counts down in Update; TakeDamage rearms it after it reaches zero.
    /// </summary>
    protected float _currentDamageSFXTimer;
}
