/*
 * Runs a boss enemy through a state machine of ten boss states, each built with a reference back
 * to this component and switched through the SwitchTo methods. OnEnable hands enemy spawning to an
 * override rate, builds the states, reads two side-wall waypoints and subscribes
 * OnCurrentHpChanged to HP changes; OnDisable removes that listener. Each Update either parks the
 * boss on death or game over, fires the one-time half-HP whistle, or runs the current state's
 * update. HP changes drive double damage at low HP, the become-familiar heal and jump-back
 * reactions per lost HP interval, while the methods grouped as animation events fire weapons,
 * spawn enemies and VFX, and pass animation ends to the running state.
 */
using Muxy.GameLink.Generated;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using CalveDex.StateMachine;
using CalveDex.Managers;

public class TeddyLoboBoss : Enemy, IHaveBgmMusic
{
    [SerializeField]
    [Header("Boss Settings")]
    private GunWeapon _thrownGunWeapon;
    [SerializeField] private AssaultRifleWeapon _assaultRifle;

    /// <summary>
    /// Fire offsets are applied per axis: X scales the aim direction, Y is added upward (rifle) or
    /// scales the direction's y (thrown gun).
    /// </summary>
    [SerializeField] private float _fireOffsetX = 0.1f;
    [SerializeField] private float _fireOffsetY;
    [field: SerializeField]
    [field: Min(0f)]
    [field: Tooltip("Determines how much the speed is modified by when in the retreating state")]
    public float RetreatMovementSpeedModifier { get; private set; } = 3.5f;
    [field: SerializeField]
    [field: Min(0f)]
    [field: Tooltip("Determines how long the boss is in its move/chase player state")]
    public float MoveStateDuration { get; private set; } = 7f;
    [field: Tooltip("Determines how much the speed is modified by when in the firing state")]
    [field: SerializeField]
    [field: Min(0f)]
    public float FireMovementSpeedModifier { get; private set; } = 0.25f;
    [field: Tooltip("Determines how long the boss is in its fire player state")]
    [field: SerializeField]
    [field: Min(0f)]
    public float FireStateDuration { get; private set; } = 7f;
    [SerializeField]
    [Min(1f)]
    [Tooltip("Determines how many enemies should spawn from whistle")]
    private int _whistleSpawnAmount = 12;
    [Tooltip("Number of enemies to spawn per second while in the fight")]
    [SerializeField]
    [Range(0f, 5f)] private float _baseEnemySpawnPerSec = 0.75f;

    [Tooltip("In percent (%), determines the increase in enemy spawn")]
    [SerializeField]
    [Range(0f, 100f)] private float _spawnRateIncrease = 50f;
    [SerializeField]
    [Range(0.1f, 4.5f)]
    [Tooltip("Determines how close the enemy needs to be from the wall horizontally to switch to their fire state")]
    private float _fireTriggerDistanceX = 1.5f;
    [field: SerializeField]
    [field: Min(0f)]
    public float LungeWithGunProcRange { get; private set; } = 2f;
    [field: SerializeField]
    [field: Min(0f)]
    public float LungeWithGunProcAngle { get; private set; } = 75f;
    [field: SerializeField]
    [field: Min(0f)]
    public float LungeWithGunMoveSpeed { get; private set; } = 4f;
    [field: SerializeField]
    [field: Min(0f)]
    public float LungeWithGunMoveDeceleration { get; private set; } = 1f;
    [field: SerializeField]
    [field: Min(0f)]
    public float JumpBackForce { get; private set; } = 3f;
    [field: SerializeField]
    [field: Min(0f)]
    public float JumpingDeceleration { get; private set; } = 6f;
    /// <summary>
    /// Fraction of initial HP per jump-back step: at 0.2, a jump back is considered at 20%, 40%,
    /// 60% and 80% damage taken.
    /// </summary>
    [field: SerializeField]
    [field: Range(0f, 1f)]
    public float JumpBackHealthLossIntervalsThreshold { get; private set; } = 0.2f;
    [field: SerializeField]
    [field: Min(0f)]
    public float DashPunchAngleEulerRandomOffset { get; private set; } = 90f;
    [field: SerializeField]
    [field: Min(0f)]
    public float DashPunchMoveSpeed { get; private set; } = 8f;
    [field: SerializeField]
    [field: Min(0f)]
    public float DashPunchMoveDeceleration { get; private set; } = 6f;
    /// <summary>
    /// Normalized HP at or below which every weapon's DamageMultiplier gets +1; at 0.25 that means
    /// HP at or under a quarter of InitialHP.
    /// </summary>
    [SerializeField]
    [Range(0f, 1f)]
    private float _doubleDamageHpThreshold = 0.25f;
    [SerializeField]
    [Min(0f)]
    private float _thrownGunProjectileDamage = 15f;
    [field: SerializeField]
    [field: Min(1f)]
    public float MovableMass { get; private set; } = 500f;
    /// <summary>
    /// Normalized HP at or below which the become-familiar state is entered.
    /// </summary>
    [Range(0, 1f)]
    [SerializeField]
    private float _hpToProcBecomeFamiliar = 0.1f;
    /// <summary>
    /// Fraction of InitialHP added back by BecomeFamiliar; with InitialHP 1000 and 0.1, HP rises by
    /// 100.
    /// </summary>
    [SerializeField]
    [Range(0f, 1f)]
    private float _hpToAddOnBecomeFamiliar = 0.1f;

    // EventsTeddyLoboBoss
    [SerializeField]
    [Header("Teddy Lobo Boss Events")]
    private UnityEvent _onDoubleDamageFromLowHpActivated;
    [SerializeField] private UnityEvent _onDoubleDamageFromLowHpDeactivated;
    [SerializeField] private UnityEvent _onBecameFamiliar;

    // FX
    [Header("VFX Dependencies")]
    [SerializeField] GameObject _AuraVFX;
    [SerializeField] private GameObject _BashVFX;
    [SerializeField] private GameObject _WhistleVFX;
    [SerializeField] private GameObject _DashVFX;
    [SerializeField] private Transform _bashFXSpawnPoint;
    [SerializeField] private Transform _lungeBashFXSpawnPoint;
    [SerializeField] private GameObject _InvunerabilityIndicatoVFX;

    [Header("Music Settings")]
    [SerializeField]
    private string _bgmMusicName = "Renfield - Ruined Souls";

    StateMachine _stateMachine;

    TeddyLoboMovementState _movementState;
    TeddyLoboJumpBackState _jumpBackState;
    TeddyLoboRetreatState _retreatState;
    TeddyLoboFiringState _firingState;
    TeddyLoboLungeGunState _lungeGunState;
    TeddyLoboThrowGunState _throwGunState;
    TeddyLoboWhistleState _whistleState;
    TeddyLoboBecomeFamiliarState _becomeFamiliarState;
    TeddyLoboDashPunchState _dashPunchState;
    TeddyLoboDeathState _deathState;

    [field: SerializeField]
    public EnemyWeapon LungeWeapon { get; private set; }

    [field: SerializeField]
    public EnemyWeapon DashPunchWeapon { get; private set; }

    Coroutine _updateTargetPositionRoutine;

    /// <summary>
    /// Gates CanPlayHurtAnimation; set through ToggleHurtReaction.
    /// </summary>
    bool _hurtReaction;
    bool _isSecondPhase;
    /// <summary>
    /// Half of HP as read in OnEnable, not of InitialHP; crossing below it starts the second phase
    /// once.
    /// </summary>
    float _secondPhaseHpThreshold;

    /// <summary>
    /// Tracks whether the +1 damage multipliers are applied, so they are added and removed only
    /// once per crossing.
    /// </summary>
    bool _isDoubleDamageFromHpActive;
    bool _hasBecomeFamiliar;

    /// <summary>
    /// Hard cast: the previous state must implement IBossState or this throws.
    /// </summary>
    public IBossState PreviousState => (IBossState)_stateMachine.PreviousState;
    public string BgmMusicName => _bgmMusicName;
    public AssaultRifleWeapon AssaultRifle => _assaultRifle;
    public float FireTriggerDistanceX => _fireTriggerDistanceX;
    /// <summary>
    /// Must hold a value before UpdateGun runs, since UpdateGun reads .Value directly.
    /// </summary>
    public Vector2? AimDirection { get; set; }
    /// <summary>
    /// Destination point to move towards when retreating to the left;
    /// </summary>
    public Transform LeftDestination { get; private set; }
    /// <summary>
    /// Destination point to move towards when retreating to the right;
    /// </summary>
    public Transform RightDestination { get; private set; }
    /// <summary>
    /// Read only by TrySwitchToQueuedState.
    /// </summary>
    public IBossState QueuedNextState { private get; set; }

    /// <summary>
    /// Whether or not the last state was "interrupted" by damage, i.e., it switched to another state before completing its original intended state.
    /// </summary>
    public bool WasLastStateInterrupted { get; set; }
    public bool ShouldFindNewRetreatPosition { get; private set; }

    public int JumpBackCounter { get; set; }

    public float DefaultMass { get; set; }

    protected override void OnEnable()
    {
        base.OnEnable();
        EnemyManager enemyManager = EnemyManager.Services;
        // Wave spawning is turned off and the fight's own rate takes over; Whistle later raises
        // that rate.
        enemyManager.ToggleSpawningForWave(false);
        enemyManager.SetOverrideSpawnPerSec(_baseEnemySpawnPerSec);

        // Both melee hitboxes start inactive and are switched on only during their active frames.
        StopLungeActiveFrames();
        StopDashPunchActiveFrames();

        useHurtAnimCooldown = true;
        // Example: HP 800 at enable gives a threshold of 400, so the whistle fires once HP drops
        // below 400.
        _secondPhaseHpThreshold = HP * 0.5f;

        InitStateMachine();
        SetupRetreatDestination();
        AudioManager.Services.TransitionToBGM(_bgmMusicName, false);
        // Paired with the RemoveListener in OnDisable so a re-enabled boss does not react twice
        // per HP change.
        OnHpChanged.AddListener(OnCurrentHpChanged);
    }

    protected override void Update()
    {
        GameplayManager gameplayManager = GameplayManager.Services;
        if (_isDead || gameplayManager.GameState == GameplayManager.GameplayState.GameOver)
        {
            // On game over while alive the boss is forced into the movement state, but no state
            // update runs afterwards.
            if (!_isDead && _stateMachine.CurrentlyRunningState != _movementState)
            {
                _stateMachine.ChangeState(_movementState);
            }

            return;
        }

        // Checked before ExecuteStateUpdate, so the whistle state gets its first update in the
        // same frame it is entered.
        if (!_isSecondPhase && HP < _secondPhaseHpThreshold)
        {
            _isSecondPhase = true;

            SwitchToWhistleState();
        }

        _stateMachine.ExecuteStateUpdate();
    }

    public override void Die(bool directKill = true)
    {
        base.Die(directKill);
        _AuraVFX.SetActive(false);
        // Called after base.Die so the death state starts with the base death handling already
        // applied.
        _stateMachine.ChangeState(_deathState);
    }

    void InitStateMachine()
    {
        _stateMachine = new StateMachine();

        _movementState = new TeddyLoboMovementState(this);
        _jumpBackState = new TeddyLoboJumpBackState(this);
        _retreatState = new TeddyLoboRetreatState(this);
        _firingState = new TeddyLoboFiringState(this);
        _lungeGunState = new TeddyLoboLungeGunState(this);
        _throwGunState = new TeddyLoboThrowGunState(this);
        _whistleState = new TeddyLoboWhistleState(this);
        _becomeFamiliarState = new TeddyLoboBecomeFamiliarState(this);
        _dashPunchState = new TeddyLoboDashPunchState(this);
        _deathState = new TeddyLoboDeathState(this);

        // The movement state is the starting state; every other state is reached only through the
        // switch methods.
        _stateMachine.ChangeState(_movementState);
    }

    void SetupRetreatDestination()
    {
        // Expects at least two side-wall waypoints: index 0 is used as the left destination and
        // index 1 as the right.
        IReadOnlyList<Transform> waypoints = LevelManager.Services.CurrentRoom.GetBossWaypoints(RoomSegments.WaypointCategory.SideWalls);

        LeftDestination = waypoints[0];
        RightDestination = waypoints[1];
    }

    public void UpdateFlipSpriteX_LookAtPlayer()
    {
        // flipX true means facing right: it is set when the player is to the right of the boss.
        SpriteRenderer.flipX = PlayerRef.GetPlayerPosition().x > transform.position.x;
    }

    public void UpdateFlipSpriteX(bool value)
    {
        SpriteRenderer.flipX = value;
        // IsMovingLeft is the inverse of the flip, so facing right means not moving left.
        IsMovingLeft = !value;

        // The bash effect point is mirrored on x (±0.27) to stay in front of the facing side.
        if (SpriteRenderer.flipX) { _bashFXSpawnPoint.transform.localPosition = new Vector3(0.27f, 0.186f, 10); }
        else { _bashFXSpawnPoint.transform.localPosition = new Vector3(-0.27f, 0.186f, 10); }
    }

    public void UpdateIsRunning() { Animator.SetBool("isRunning", true); }

    // State Switching Methods

    public void SwitchToMovementState()
    {
        _stateMachine.ChangeState(_movementState);
    }

    public void SwitchToRetreatState(bool shouldFindNewRetreatPosition)
    {
        ShouldFindNewRetreatPosition = shouldFindNewRetreatPosition;
        _stateMachine.ChangeState(_retreatState);
    }

    public void SwitchToFiringState()
    {
        _stateMachine.ChangeState(_firingState);
    }

    [ContextMenu("Lunge")]
    public void SwitchToLungeGunState()
    {
        _stateMachine.ChangeState(_lungeGunState);
        // The flag is set after the state change, marking this switch as an interruption of the
        // earlier state.
        WasLastStateInterrupted = true;
    }

    public void SwitchToThrowGunState()
    {
        _stateMachine.ChangeState(_throwGunState);
        // Throwing the gun is recorded as a completed transition, not an interruption.
        WasLastStateInterrupted = false;
    }

    [ContextMenu("Whistle")]
    public void SwitchToWhistleState()
    {
        _stateMachine.ChangeState(_whistleState);
        WasLastStateInterrupted = true;
    }

    [ContextMenu("Become Familiar")]
    public void SwitchToBecomeFamiliar()
    {
        _stateMachine.ChangeState(_becomeFamiliarState);
        WasLastStateInterrupted = true;
    }

    [ContextMenu("Punch")]
    public void SwitchToDashPunchState()
    {
        _stateMachine.ChangeState(_dashPunchState);
    }

    public bool TrySwitchToQueuedState()
    {
        // QueuedNextState is not cleared here; it stays set after the switch.
        if (QueuedNextState == null) { return false; }

        _stateMachine.ChangeState(QueuedNextState);
        return true;
    }

    public void SwitchToPreviousState()
    {
        _stateMachine.SwitchToPreviousState();
    }

    /// <summary>
    /// "Smart" method to switch to the correct/desired previous state after a jumpback state. This prevents the jumpback state from re-triggering a jumpback state due to constant/repetitive damaged received and enemy freezing in place.
    /// </summary>
    public void SwitchToPreviousStateAfterJumpBack()
    {
        if (PreviousState is TeddyLoboJumpBackState)
        {
            _stateMachine.ChangeState(_movementState);
            return;
        }

        _stateMachine.SwitchToPreviousState();
    }

    // Custom Animation Event Methods
    public void Whistle()
    {
        EnemyManager enemyManager = EnemyManager.Services;
        // A 50% increase gives 1.5, so a base of 0.75 per second becomes 1.125 per second after
        // the whistle.
        float spawnRateIncrease = 1f + _spawnRateIncrease * 0.01f;
        enemyManager.ToggleSpawning(true);
        // The whistle spawns its burst at once, then the raised continuous rate applies.
        enemyManager.SpawnEnemys(_whistleSpawnAmount);
        enemyManager.SetOverrideSpawnPerSec(_baseEnemySpawnPerSec * spawnRateIncrease);
    }

    public void SpawnAndThrowGunProjectileAtPlayer()
    {
        Vector2 worldPosCenter = PlayerRef.CenterPosition;
        Vector2 gunPosCenter = CenterPosition;

        Vector2 direction = (worldPosCenter - gunPosCenter).normalized;
        // Example: direction (0.6, 0.8) with offsets 0.1 and 0 gives a fire offset of (0.06, 0).
        Vector2 firePosOffset = new Vector2(direction.x * _fireOffsetX, direction.y * _fireOffsetY);

        _thrownGunWeapon.SetAim(direction);
        _thrownGunWeapon.SetFirePosOffset(firePosOffset);
        // Damage goes through the weapon's DamageMultiplier, which low HP can raise.
        _thrownGunWeapon.Fire(_thrownGunProjectileDamage);
    }

    public void StartLungeActiveFrames() { LungeWeapon.gameObject.SetActive(true); }
    public void StopLungeActiveFrames() { LungeWeapon.gameObject.SetActive(false); }

    void JumpBack()
    {
        // Ignored once dead so a late call cannot push the corpse around.
        if (_isDead) { return; }

        Vector3 playerPos = PlayerRef.GetPlayerPosition();

        Vector2 delta = transform.position - playerPos;

        Vector2 projectileDirection = delta.normalized;

        // Pushes the boss straight away from the player at JumpBackForce; _stoppingDeceleration
        // then sets how fast that velocity is braked.
        Rigidbody2D.velocity = projectileDirection * JumpBackForce;
        _stoppingDeceleration = JumpingDeceleration;

        // Faces the direction of travel: moving right (x > 0) flips the sprite to face right.
        UpdateFlipSpriteX(projectileDirection.x > 0);
    }

    void BecomeFamiliar()
    {
        // The heal is a share of InitialHP, not of the current HP.
        float hpToAdd = InitialHP * _hpToAddOnBecomeFamiliar;
        HP += hpToAdd;

        // Once set, UpdateBecomeFamiliarTrigger never switches to the become-familiar state again.
        _hasBecomeFamiliar = true;
        _onBecameFamiliar.Invoke();
    }

    void StartDashPunchActiveFrames() { DashPunchWeapon.gameObject.SetActive(true); }
    void StopDashPunchActiveFrames() { DashPunchWeapon.gameObject.SetActive(false); }

    public void UpdateGun()
    {
        // Throws if AimDirection has no value.
        Vector2 directionToPlayer = AimDirection.Value;

        // The rifle always points toward the facing side: when the player is behind the boss, aim
        // and offset are mirrored. Example: facing right with direction (-0.6, 0.8) aims at (0.6,
        // -0.8).
        if (SpriteRenderer.flipX)
        {
            if (directionToPlayer.x > 0) //If player on the Gun's Right
            {
                _assaultRifle.SetAim(directionToPlayer);
                _assaultRifle.SetFirePosOffset(directionToPlayer * _fireOffsetX + Vector2.up * _fireOffsetY);
            }
            else
            {
                _assaultRifle.SetAim(-directionToPlayer);
                _assaultRifle.SetFirePosOffset(-directionToPlayer * _fireOffsetX + Vector2.up * _fireOffsetY);
            }
        }
        else
        {
            if (directionToPlayer.x < 0) //If player on the Gun's Left
            {
                _assaultRifle.SetAim(directionToPlayer);
                _assaultRifle.SetFirePosOffset(directionToPlayer * _fireOffsetX + Vector2.up * _fireOffsetY);
            }
            else
            {
                _assaultRifle.SetAim(-directionToPlayer);
                _assaultRifle.SetFirePosOffset(-directionToPlayer * _fireOffsetX + Vector2.up * _fireOffsetY);
            }
        }

        // A purely vertical direction (x exactly 0) skips the mirroring and aims straight at the
        // player.
        if (directionToPlayer.y != 0 && directionToPlayer.x == 0)
        {
            _assaultRifle.SetAim(directionToPlayer);
            _assaultRifle.SetFirePosOffset(directionToPlayer * _fireOffsetX + Vector2.up * _fireOffsetY);
        }
    }

    public void ToggleHurtReaction(bool value) { _hurtReaction = value; }
    /// <summary>
    /// Hurt animations need both the state-controlled toggle and the base class's own check, such
    /// as its cooldown.
    /// </summary>
    protected override bool CanPlayHurtAnimation() { return _hurtReaction && base.CanPlayHurtAnimation(); }

    // HP/Damage Taken Reaction Functions

    void OnCurrentHpChanged()
    {
        // Example: HP 300 of 1000 gives normalizedHp 0.3 and normalizedDamageTaken 0.7.
        float normalizedHp = HP / InitialHP;
        float normalizedDamageTaken = 1 - normalizedHp;

        // All three reactions see the same HP snapshot; the last two can each change state, and a
        // later switch replaces an earlier one in the same call.
        UpdateDoubleDamageFromLowHpActivation(normalizedHp);
        UpdateBecomeFamiliarTrigger(normalizedHp);
        UpdateJumpBackTrigger(normalizedDamageTaken);
    }

    void UpdateDoubleDamageFromLowHpActivation(float normalizedHp)
    {
        // Activation and deactivation both need the flag to differ, so repeated HP changes on the
        // same side of the threshold leave the multipliers alone.
        if (!_isDoubleDamageFromHpActive && normalizedHp <= _doubleDamageHpThreshold)
        {
            _thrownGunWeapon.DamageMultiplier += 1;
            AssaultRifle.DamageMultiplier += 1;
            LungeWeapon.DamageMultiplier += 1;

            _isDoubleDamageFromHpActive = true;
            _onDoubleDamageFromLowHpActivated.Invoke();
        }
        else if (_isDoubleDamageFromHpActive && normalizedHp > _doubleDamageHpThreshold)
        {
            _thrownGunWeapon.DamageMultiplier -= 1;
            AssaultRifle.DamageMultiplier -= 1;
            LungeWeapon.DamageMultiplier -= 1;

            _isDoubleDamageFromHpActive = false;
            _onDoubleDamageFromLowHpDeactivated.Invoke();
        }
    }

    void UpdateBecomeFamiliarTrigger(float normalizedHp)
    {
        // The current state is read before the one-time check, but only used after it.
        var currentState = _stateMachine.CurrentlyRunningState;

        if (_hasBecomeFamiliar) { return; }

        // Skipped during whistle, death or become-familiar so the trigger neither cuts those
        // states short nor restarts its own.
        if (currentState is TeddyLoboWhistleState
        || currentState is TeddyLoboDeathState
        || currentState is TeddyLoboBecomeFamiliarState
        ) { return; }

        if ( normalizedHp > _hpToProcBecomeFamiliar) { return; }

        SwitchToBecomeFamiliar();
    }

    void UpdateJumpBackTrigger(float normalizedDamageTaken)
    {
        if (_isDead) { return; }

        // Nothing happens once more than 99% of HP is gone.
        if (normalizedDamageTaken > 1 - 0.01f) { return; }

        var currentState = _stateMachine.CurrentlyRunningState;
          
        // Jump back does not interrupt whistle, death or become-familiar, and does not restart
        // itself.
        if (currentState is TeddyLoboWhistleState 
        || currentState is TeddyLoboDeathState
        || currentState is TeddyLoboBecomeFamiliarState
        || currentState is TeddyLoboJumpBackState
        ) { return; }

        // Truncating division counts the intervals crossed: 0.45 damage taken over 0.2 gives 2, so
        // a jump back starts when JumpBackCounter is below 2.
        int currentHealthLossIntervalsReached = (int)(normalizedDamageTaken / JumpBackHealthLossIntervalsThreshold);

        if (currentHealthLossIntervalsReached > JumpBackCounter)
        {
            Debug.Log($"TeddyLobo Jumpback: {currentHealthLossIntervalsReached} > {JumpBackCounter}");
            SwitchToJumpBackState();
        }
    }

    void SwitchToJumpBackState()
    {
        _stateMachine.ChangeState(_jumpBackState);
    }

    public void OnAnimationFinished()
    {
        ((IBossState)_stateMachine.CurrentlyRunningState).OnAnimationFinished();
    }

    public void OnDeathRunAnimationStart()
    {
        Transform parent = SpriteRenderer.gameObject.transform;
        Vector3 currentPos = CenterPosition;
        // Only the Environment and Gate layers count as a wall for the death run.
        int layerMask = LayerMask.GetMask("Environment") | LayerMask.GetMask("Gate");
        // Looks 5 units to the right of the boss center for a wall.
        RaycastHit2D hit = Physics2D.Raycast(currentPos, Vector2.right, 5f, layerMask);

        bool hasHitWall = hit.collider != null;
        if (hasHitWall)
        {
            // With a wall on the right the boss runs 5 units left facing left; otherwise it runs 5
            // units right facing right.
            Vector3 movePos = currentPos - new Vector3(5, 0);
            SpriteRenderer.flipX = true;
            // Moves the sprite renderer's object, not the boss root, over 1.1 seconds, tweened in
            // the late update.
            parent.DOMove(movePos, 1.1f)
                .SetUpdate(UpdateType.Late);
        }
        else
        {
            Vector3 movePos = currentPos + new Vector3(5, 0);
            SpriteRenderer.flipX = false;
            parent.DOMove(movePos, 1.1f)
                .SetUpdate(UpdateType.Late);
        }
    }

    #region [VFX]: Methods
    void OnDisable()
    {
        OnHpChanged.RemoveListener(OnCurrentHpChanged);
    }

    public void BashVFX()
    {
        Instantiate(_BashVFX, new Vector3(_bashFXSpawnPoint.position.x, _bashFXSpawnPoint.position.y, _bashFXSpawnPoint.position.z), Quaternion.identity);
    }
    public void LungeVFX()
    {
        // Uses the bash effect prefab at the lunge spawn point.
        Instantiate(_BashVFX, new Vector3(_lungeBashFXSpawnPoint.position.x, _lungeBashFXSpawnPoint.position.y, _lungeBashFXSpawnPoint.position.z), Quaternion.identity);
    }

    public void DashVFX()
    {
        // Spawned at the boss position with no rotation and not parented to the boss, so it stays
        // where it spawned.
        Instantiate(_DashVFX, new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z), Quaternion.identity);
    }

    public void WhistleVFX()
    {
        Instantiate(_WhistleVFX, new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z), Quaternion.identity);
        
    }

    public void AuraVFX()
    {
        // Turned on here and turned off again in Die.
        _AuraVFX.SetActive(true);
    }

    public void ToggleInvunerabilityIndicator(bool toggle)
    {
        _InvunerabilityIndicatoVFX.SetActive(toggle);
    }

    #endregion
}
