/*
 * Runs Dracula as a state machine that Update ticks each frame until he dies or the game is over.
 * OnEnable stops wave spawning, records his mass, reads the room's center and corners, builds
 * fresh state objects with an empty queue and starts in the enemy bite state. From there each
 * state moves on through the SwitchTo methods or the queue. Every change except the one into death
 * goes through SwitchToState, which ignores requests once he is dead, so coroutines that finish
 * late cannot pull him out of death. Animation ends are forwarded to the running state, and player
 * hits from the bite weapon heal him only while a state allows lifesteal.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using CalveDex.StateMachine;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Dracula, the boss of the Murder Room. He feeds on the enemies around him to heal, runs to a corner of the room and sweeps
/// it with energy beams, turns into mist to chase the player and bites them (healing from the bite), then splits into a bat
/// swarm with three clones that fly to the room's corners and call down fire until he has lost enough health, after which
/// he and the clones that are left fly back to the room's center and the cycle starts over.
/// States that end early can put a state in front of the queue (<see cref="AddFrontQueueState"/>) so that a state queued
/// before them still runs after it.
/// </summary>
public class DraculaBoss : Enemy, IHaveBgmMusic
{
    /// <summary>
    /// OnEnable passes BgmMusicName to AudioManager.TransitionToBGM, so the fight's music starts
    /// when the boss is enabled.
    /// </summary>
    [field: Header("Music Settings")]
    [field: SerializeField] public string BgmMusicName { get; private set; } = "Renfield - Ruined Souls";

    [field: Header("Asset Dependencies")]
    [field: Tooltip("The beam fired from the corner during the Energy Beam state")]
    [field: SerializeField] public DraculaEnergyBeamProjectile EnergyBeamProjectile { get; private set; }
    [field: Tooltip("The fire that rains on the room during the Summon Fire state")]
    [field: SerializeField] public DraculaFireballProjectile FirePrefab { get; private set; }

    [field: Header("Local Dependencies")]
    [field: Tooltip("The three clones that fly out with Dracula's bat swarm")]
    [field: SerializeField] public Enemy[] DraculaClones { get; private set; }
    [Tooltip("The bite's hitbox: a bite on the player heals Dracula while he can lifesteal")]
    [SerializeField] private EnemyWeapon _biteWeapon;

    [field: Header("Boss Settings")]
    [field: Tooltip("Determines force multiplier to apply when calculating lunge force towards the target")]
    [field: SerializeField, Min(0)] public float LungeDistanceToPlayerForceMultiplier { get; private set; } = 4f;
    [field: Tooltip("Determines deceleration value for Dracula when not moving")]
    [field: SerializeField, Min(0)] public float StoppingDeceleration { get; private set; } = 0.5f;
    [field: Tooltip("Determines how close Dracula (and his clones) must be to a destination to have reached it")]
    [field: SerializeField, Min(0)] public float DestinationStopDistance { get; private set; } = 0.1f;
    [field: Tooltip("Mass while moving to a corner or in mist form, so that enemies cannot push him")]
    [field: SerializeField, Min(0)] public float HeavierMass { get; private set; } = 8000f;

    [field: Header("Bat Transform Settings")]
    [field: SerializeField, Min(0)] public float BatTransformTravelTime { get; private set; } = 1f;
    [field: SerializeField] public AnimationCurve BatTransformTravelAnimationCurve { get; private set; }
    [field: SerializeField, Min(0)] public float BatTransformSpeedModifier { get; private set; } = 3f;

    [field: Header("Enemy Bite Settings")]
    [field: SerializeField, Min(0)] public float EnemySearchRadius { get; private set; } = 5f;
    [field: SerializeField, Min(0)] public float EnemyBiteAttackRange { get; private set; } = 1.5f;
    [field: SerializeField, Min(0)] public float EnemyBiteDistance { get; private set; } = 0.5f;
    [field: SerializeField, Min(0)] public float EnemyBiteReplaceTargetBuffer { get; private set; } = 2f;
    [field: SerializeField, Min(0)] public float EnemyBiteStateDuration { get; private set; } = 6f;
    [field: SerializeField, Range(0, 1)] public float EnemyBiteHealPercentage { get; private set; } = 0.05f;

    [field: Header("Energy Beam Settings")]
    [field: SerializeField, Min(0)] public float EnergyBeamStartDelayDuration { get; private set; } = 0.5f;
    /// <summary>
    /// Min(2) keeps at least two beam attacks, and at least two projectiles per attack, in the
    /// inspector.
    /// </summary>
    [field: SerializeField, Min(2)] public int EnergyBeamAttackCount { get; private set; } = 3;
    [field: SerializeField, Min(2)] public int EnergyBeamProjectilesPerAttackCount { get; private set; } = 3;
    [field: SerializeField, Min(0)] public float EnergyBeamAttackDegrees { get; private set; } = 60f;
    [field: SerializeField, Min(0)] public float EnergyBeamIncreasingOffsetMax { get; private set; } = 30f;
    [field: SerializeField, Min(0)] public float EnergyBeamProjectileDuration { get; private set; } = 1f;

    [field: Header("Mist Settings")]
    [field: SerializeField, Min(0)] public float MistFormDuration { get; private set; } = 2f;
    [field: SerializeField, Min(0)] public float MistStateDuration { get; private set; } = 6f;
    [field: SerializeField, Min(0)] public float MistStateIdlingDuration { get; private set; } = 1.5f;

    [field: Header("Player Bite Settings")]
    [field: SerializeField, Min(0)] public float PlayerBiteStateDuration { get; private set; } = 3f;
    [field: SerializeField, Min(0)] public float PlayerBiteAttackRange { get; private set; } = 1.5f;
    [field: Tooltip("Determines the percentage of health Dracula regains from biting the player")]
    [field: SerializeField, Range(0, 1)] public float PlayerBiteHealPercentage { get; private set; } = 0.02f;

    [field: Header("Summon Fire Settings")]
    [field: SerializeField, Min(0)] public float SummonFireStateMinimumDuration { get; private set; } = 5f;
    [field: SerializeField, Min(0)] public float SummonFireCooldown { get; private set; } = 0.5f;
    [field: Tooltip("Determines how much health (in percent of his max health) Dracula must lose before the fire stops")]
    [field: SerializeField, Range(0, 1)] public float SummonFireEndStateHealthLossPercentage { get; private set; } = 0.1f;
    [field: Tooltip("The part of the screen (in viewport coordinates) where the fire falls")]
    [field: SerializeField] public Bounds SummonFireSpawnBounds { get; private set; }
    [field: SerializeField, Min(0)] public float UnsummonClonesIdlingDuration { get; private set; } = 1f;

    [Header("Events")]
    public UnityEvent _onMistFormMorphEnd;
    public UnityEvent _onSummonMeteor;

    [Header("VFX Dependencies")]
    [SerializeField] private ParticleSystem _mistVFX;
    [SerializeField] private GameObject _smokeTrailVFX;

    // References to the room for easy access
    public Transform RoomCenterTransform { get; private set; }
    /// <summary>
    /// Starts as an empty list rather than null, so it is still a valid list if InitPositions finds
    /// no room.
    /// </summary>
    public List<Transform> RoomCornerTransforms { get; private set; } = new List<Transform>();

    /// <summary>
    /// The rigidbody mass as found on enable, before any state has run, so the normal value is
    /// still known after a change such as HeavierMass.
    /// </summary>
    public float OriginalMass { get; private set; }

    /// <summary>
    /// Ticked from Update. Only Die and InitStateMachine change its state directly; every other
    /// change goes through SwitchToState.
    /// </summary>
    private StateMachine _stateMachine;
    /// <summary>
    /// Public state instances can be handed to the queue methods from outside; the private ones are
    /// reached only through the SwitchTo methods.
    /// </summary>
    public DraculaEnemyBiteState EnemyBiteState { get; private set; }
    private DraculaMoveToCornerState _moveToCornerState;
    public DraculaEnergyBeamState EnergyBeamState { get; private set; }
    public DraculaMistState MistState { get; private set; }
    public DraculaPlayerBiteState PlayerBiteState { get; private set; }
    public DraculaSummonClonesState SummonClonesState { get; private set; }
    private DraculaSummonFireState _summonFireState;
    private DraculaUnsummonClonesState _unsummonClonesState;
    private DraculaDeathState _deathState;

    /// <summary>
    /// States waiting to run. SwitchToQueuedNextState takes the front one, and AddFrontQueueState
    /// puts a state ahead of those already waiting.
    /// </summary>
    private readonly LinkedList<IBossState> _queuedStates = new LinkedList<IBossState>();
    public bool HasQueuedState => _queuedStates.Count > 0;

    /// <summary>
    /// Both flags default to false, so there is no hurt animation and no lifesteal until a state
    /// turns them on.
    /// </summary>
    private bool _hurtReaction;
    private bool _canLifestealFromPlayer;

    protected override void OnEnable()
    {
        base.OnEnable();
        EnemyManager.Services.ToggleSpawningForWave(false);
        useHurtAnimCooldown = true;
        OriginalMass = Rigidbody2D.mass;
        InitPositions();
        InitStateMachine();
        AudioManager.Services.TransitionToBGM(BgmMusicName, false);
        // Detaches the target transform, so states can place it in world space without it
        // following Dracula's own movement.
        TargetTransform.parent = null;
        // Subscribed here and removed in OnDisable, so each enable adds exactly one handler and a
        // re-enabled boss does not heal twice per bite.
        _biteWeapon.PlayerHit += OnBitePlayer;
    }

    protected override void OnDisable()
    {
        _biteWeapon.PlayerHit -= OnBitePlayer;
        base.OnDisable();
    }

    protected override void Update()
    {
        // While he is dead or after game over, the current state is frozen and its update is not
        // called.
        if (_isDead || GameplayManager.Services.GameState == GameplayManager.GameplayState.GameOver)
        {
            return;
        }

        _stateMachine.ExecuteStateUpdate();
    }

    public override void Die(bool directKill = true)
    {
        // Bypasses SwitchToState and its _isDead check, so the death state is entered whatever the
        // flag holds after base.Die.
        base.Die(directKill);

        _stateMachine.ChangeState(_deathState);
    }

    #region DRACULA_BOSS_STATE_MACHINE

    private void InitStateMachine()
    {
        // All states are rebuilt on each enable, so no state keeps progress from an earlier
        // activation.
        _stateMachine = new StateMachine();

        EnemyBiteState = new DraculaEnemyBiteState(this);
        _moveToCornerState = new DraculaMoveToCornerState(this);
        EnergyBeamState = new DraculaEnergyBeamState(this);
        MistState = new DraculaMistState(this);
        PlayerBiteState = new DraculaPlayerBiteState(this);
        SummonClonesState = new DraculaSummonClonesState(this);
        _summonFireState = new DraculaSummonFireState(this);
        _unsummonClonesState = new DraculaUnsummonClonesState(this);
        _deathState = new DraculaDeathState(this);

        // Cleared so that states queued before the last disable do not run in the new fight.
        _queuedStates.Clear();
        _stateMachine.ChangeState(EnemyBiteState);
    }

    public void SwitchToEnemyBiteState() => SwitchToState(EnemyBiteState);
    public void SwitchToMoveToCornerState() => SwitchToState(_moveToCornerState);
    public void SwitchToMistState() => SwitchToState(MistState);
    public void SwitchToPlayerBiteState() => SwitchToState(PlayerBiteState);
    public void SwitchToSummonClonesState() => SwitchToState(SummonClonesState);
    public void SwitchToSummonFireState() => SwitchToState(_summonFireState);
    public void SwitchToUnsummonClonesState() => SwitchToState(_unsummonClonesState);

    /// <summary>
    /// Example: with state A queued, AddFrontQueueState(B) makes the queue B, A, while
    /// AddBackQueueState(B) would make it A, B.
    /// </summary>
    public void AddFrontQueueState(IBossState state) => _queuedStates.AddFirst(state);
    public void AddBackQueueState(IBossState state) => _queuedStates.AddLast(state);

    /// <summary>Switches to the state at the front of the queue and takes it out of the queue.</summary>
    public void SwitchToQueuedNextState()
    {
        // An empty queue leaves the current state running.
        if (!HasQueuedState)
        {
            return;
        }

        IBossState nextState = _queuedStates.First.Value;
        // Removed before switching, so a state that queues further states on entry does not find
        // itself still at the front.
        _queuedStates.RemoveFirst();
        SwitchToState(nextState);
    }

    /// <summary>The states' coroutines may still end after his death: a dead Dracula stays in his death state.</summary>
    private void SwitchToState(IBossState state)
    {
        if (_isDead)
        {
            return;
        }

        _stateMachine.ChangeState(state);
    }

    /// <summary>
    /// Forwards the end of an animation to whichever state is running, which handles it through
    /// IBossState.OnAnimationFinished.
    /// </summary>
    public void OnAnimationFinished()
    {
        ((IBossState)_stateMachine.CurrentlyRunningState).OnAnimationFinished();
    }

    #endregion

    #region DRACULA_BOSS_LOGICS

    public void InitPositions()
    {
        // Without a current room nothing is set: the center keeps its old value and the corners
        // keep their last list, which is empty on a first enable.
        var room = LevelManager.Services.CurrentRoom;
        if (room == null)
        {
            return;
        }

        bool isEndless = LevelManager.Services.EndlessMode;
        // The code reads this list as the center followed by four corners outside endless mode,
        // and as only the four corners in endless mode, where the center comes from room.BossPos.
        List<Transform> waypoints = room.GetBossWaypoints(RoomSegments.WaypointCategory.FourCorners);
        var endlessMode = isEndless ? 1 : 0;

        RoomCenterTransform = isEndless ? room.BossPos : waypoints[0];
        // Example: endless mode gives GetRange(0, 4), waypoints 0 to 3; otherwise it gives
        // GetRange(1, 4), waypoints 1 to 4, skipping the center at index 0.
        RoomCornerTransforms = waypoints.GetRange(1 - endlessMode, 4);
    }

    public void UpdateFlipSpriteX_LookAtPlayer()
    {
        // flipX is true when the player is to his right: a player at x = 5 with Dracula at x = 2
        // flips the sprite, while equal x leaves it unflipped.
        SpriteRenderer.flipX = PlayerRef.GetPlayerPosition().x > transform.position.x;
    }

    public void UpdateFlipSpriteX_LookAtTargetTransform()
    {
        SpriteRenderer.flipX = TargetTransform.position.x > transform.position.x;
    }

    public void UpdateFlipSpriteX_LookAtRoomCenter()
    {
        SpriteRenderer.flipX = RoomCenterTransform.position.x > transform.position.x;
    }

    public void ToggleHurtReaction(bool value)
    {
        _hurtReaction = value;
    }

    /// <summary>
    /// The hurt animation needs both this boss's own toggle and the base Enemy's conditions to
    /// allow it.
    /// </summary>
    protected override bool CanPlayHurtAnimation() => _hurtReaction && base.CanPlayHurtAnimation();

    public bool IsCloseToTargetPosition()
    {
        // Measures distance in the XY plane only, ignoring z: a target 0.05 away passes the
        // default 0.1 threshold, but one exactly 0.1 away does not.
        return ((Vector2)(TargetTransform.position - transform.position)).magnitude < DestinationStopDistance;
    }

    public void LungeTowardsPlayer()
    {
        Vector3 playerPosition = PlayerRef.GetPlayerPosition();
        // Sets the base Enemy's stopping deceleration to this boss's value before launching him.
        _stoppingDeceleration = StoppingDeceleration;
        Vector2 directionToPlayer = playerPosition - transform.position;
        // Velocity scales with distance rather than being a fixed speed: 3 units away with the
        // default multiplier of 4 gives 12 units per second toward the player.
        Rigidbody2D.velocity = directionToPlayer * LungeDistanceToPlayerForceMultiplier;
        UpdateFlipSpriteX_LookAtPlayer();
    }

    public void LungeTowardsTarget()
    {
        _stoppingDeceleration = StoppingDeceleration;
        Vector2 directionToTarget = TargetTransform.position - transform.position;
        // The same distance-scaled lunge as LungeTowardsPlayer, aimed at TargetTransform, the
        // destination that IsCloseToTargetPosition checks.
        Rigidbody2D.velocity = directionToTarget * LungeDistanceToPlayerForceMultiplier;
        UpdateFlipSpriteX_LookAtTargetTransform();
    }

    public void SetCanLifestealFromPlayer(bool value)
    {
        // Read by OnBitePlayer each time the bite weapon hits the player.
        _canLifestealFromPlayer = value;
    }

    private void OnBitePlayer()
    {
        // Hits that land while lifesteal is off are ignored here.
        if (!_canLifestealFromPlayer)
        {
            return;
        }

        // The heal is a share of InitialHP, not of the damage dealt: with 2000 InitialHP and the
        // default 0.02, each hit heals 40.
        Heal(InitialHP * PlayerBiteHealPercentage);
    }

    public void TriggerBatTransformEndSFX()
    {
        AudioManager.Services.PlaySfx("Dracula_BatTransformEnd", AudioManager.Services.BossSoundEffectsList);
    }

    #endregion

    #region VISUAL_EFFECTS

    public void MistIndicatorVFX()
    {
        // Spawned unparented at his current position, so the effect stays where he was while he
        // moves on.
        Instantiate(_mistVFX, transform.position, Quaternion.identity);
    }

    public void DisableSmokeTrail()
    {
        // Hides the trail by deactivating its object rather than destroying it, so the object
        // remains and can be activated again.
        _smokeTrailVFX.SetActive(false);
    }

    #endregion
}
