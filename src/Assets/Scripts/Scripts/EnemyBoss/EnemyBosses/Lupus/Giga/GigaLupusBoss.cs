/*
 * Drives the Giga Lupus boss through a state machine of idle, howl, spiral fire, movement, two
 * grenade states, jump back and death; Update calls ExecuteStateUpdate on it, and the running
 * state advances it by calling SwitchToNextState. The fight opens with a grenade throw one second
 * after enable, followed by a howl. After that, each howl picks the next attack, and between
 * attacks the boss walks back and forth over the room's triangle waypoints. Damage taken without
 * dying is summed toward a jump-back amount and checked against a buff amount; being buffed raises
 * the grenade count and shortens the idle time. Several public pass-through methods forward calls
 * to the running state or to a specific state object.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using CalveDex.StateMachine;
using CalveDex.Utilities;
using MoreMountains.Feedbacks;
using UnityEngine;

/// <summary>
/// Fields and properties set on the Inspector
/// </summary>
public partial class GigaLupusBoss : Enemy, IHaveBgmMusic
{
    [field: Header("Settings")]
    [field: SerializeField, Min(0f)] public float HowlDuration { get; private set; } = 4f;
    [field: SerializeField, Min(0f)] public float SpiralFireShootRate { get; private set; } = 0.1f;
    [field: SerializeField, Min(0f)] public float SpiralFireRotationSpeed { get; private set; } = 1f;
    [field: SerializeField, Min(0f)] public float SpiralFireRadius { get; private set; } = 0.5f;
    [field: SerializeField, Min(0f)] public float SpiralFireDuration { get; private set; } = 6f;
    [field: SerializeField, Range(0, 8)] public int GrenadeThrownCount { get; private set; } = 3;
    [field: SerializeField, Range(0, 8)] public int GrenadeThrownAroundSelfCount { get; private set; } = 4;
    /// <summary>
    /// Used instead of GrenadeThrownCount once buffed, through CurrentGrenadeThrownCount; all three
    /// counts are capped at 8 by their ranges.
    /// </summary>
    [field: SerializeField, Range(0, 8)] public int BuffedGrenadeThrownCount { get; private set; } = 5;
    [field: SerializeField, Min(0f)] public float GrenadeOffsetRadius { get; private set; } = 1f;
    [field: SerializeField, Min(0f)] public float GrenadeAroundSelfOffsetRadius { get; private set; } = 1f;
    [field: SerializeField, Min(0f)] public float GrenadeAroundSelfOffsetRadiusGrowth { get; private set; } = 0.5f;
    [field: SerializeField, Min(0f)] public int GrenadeAroundSelfThrowIterationCount { get; private set; } = 3;
    [field: SerializeField, Min(0f)] public float GrenadeDamage { get; private set; } = 1f;
    [field: SerializeField, Min(0f)] public float IdleDuration { get; private set; } = 3f;
    [field: SerializeField, Min(0f)] public float BuffedIdleDuration { get; private set; } = 1.5f;
    [field: SerializeField, Min(0f)] public float JumpBackForce { get; private set; } = 3f;
    [field: SerializeField, Min(0f)] public float JumpingDeceleration { get; private set; } = 1.5f;
    /// <summary>
    /// Fraction of InitialHP; the damage summed while jump back is allowed must reach this share,
    /// e.g. 0.2 of 100 HP means 20.
    /// </summary>
    [field: SerializeField, Range(0f, 1f)] public float JumpBackHealthLossThreshold { get; private set; } = 0.2f;
    /// <summary>
    /// Fraction of InitialHP; once HP falls below it, e.g. below 20 of 100, the boss becomes buffed
    /// and stays so until the next enable resets the flag.
    /// </summary>
    [field: SerializeField, Range(0f, 1f)] public float BuffHealthThreshold { get; private set; } = 0.2f;

    [field: Header("Asset Dependencies")]
    [field: SerializeField] public GameObject GrenadeAreaIndicatorPrefab { get; private set; }
    [field: SerializeField] public BossGrenadeExplosion GrenadeExplosionPrefab { get; private set; }
    [field: SerializeField] public ParticleSystem DarkAuraVFX { get; private set; }
    [field: SerializeField] public ParticleSystem HowlPrefab { get; private set; }
    [field: SerializeField] public BossGrenadeProjectile GrenadeProjectilePrefab { get; private set; }
    [field: SerializeField] public GameObject SwirlVFXPrefab { get; private set; }
    [field: SerializeField] public MMFeedbacks HowlFeedback { get; private set; }

    [field: Header("Local Dependencies")]
    [field: SerializeField] public Transform GrenadeSpawnPointTransform { get; private set; }
    [field: SerializeField] public GunWeapon GunWeapon { get; private set; }
}


/// <summary>
/// Logic, states and animation states
/// </summary>
public partial class GigaLupusBoss
{
    /// <summary>
    /// Hashed once so Attack can set the trigger without hashing the string each time.
    /// </summary>
    private static readonly int ATTACK = Animator.StringToHash("attack");

    /// <summary>
    /// The attack the next howl leads into; spiral fire and plain grenades alternate, and grenades
    /// around self are sometimes slotted in after a grenade throw.
    /// </summary>
    private enum AttackType
    {
        Grenade,
        GrenadeAroundSelf,
        SpiralFire
    }

    public string BgmMusicName => "Renfield - Ruined Souls";

    private StateMachine _stateMachine;
    private GigaLupusIdleState _idleState;
    private GigaLupusHowlState _howlState;
    private GigaLupusSpiralFiringState _spiralFiringState;
    private GigaLupusMovementState _movementState;
    private GigaLupusGrenadeState _grenadeState;
    private GigaLupusGrenadeAroundSelfState _grenadeAroundSelfState;
    private GigaLupusJumpBackState _jumpBackState;
    private GigaLupusDeathState _deathState;

    /// <summary>
    /// Read and replaced in SwitchToNextState when leaving the howl; it starts as SpiralFire.
    /// </summary>
    private AttackType _nextAttackType;
    /// <summary>
    /// Index into _currentRoomBossWaypoints; it starts at 1, so the list needs at least two
    /// entries.
    /// </summary>
    private int _currentWaypoint;
    private bool _hurtReaction;
    private bool _isWaypointForward; // for waypoint direction (if false, it means waypoint is decreasing by 1)
    /// <summary>
    /// True until the opening grenade throw hands over to the first howl or a jump back fires
    /// first; it decides whether the grenade state goes to howl or to idle.
    /// </summary>
    private bool _atFirstStep;
    /// <summary>
    /// Prevents Boss from entering Jump State
    /// </summary>
    private bool _canEnterJumpBackState;
    private bool _isBuffed;

    /// <summary>
    /// Counts entries into spiral fire from the howl and around-self paths (not after a jump back);
    /// its parity decides when grenades are thrown around self.
    /// </summary>
    private int _reachedSpiralingStateCount;

    /// <summary>
    /// This is accumulated to check when to go to JumpState, the main logic is:
    /// If acccumulatedDamage on the current SpiralingState is X% HP loss or more, then go to JumpState
    /// Resets when the enemy goes to JumpState
    /// Also resets on OnStart
    /// </summary>
    private float _accumulatedDamage;
    /// <summary>
    /// Absolute HP amounts computed in OnEnable from InitialHP and the inspector fractions.
    /// </summary>
    private float _jumpBackHpLossThreshold;
    private float _buffHpThreshold;
    private IReadOnlyList<Transform> _currentRoomBossWaypoints;


    protected override void OnEnable()
    {
        base.OnEnable();
        InitStateMachine();
        AudioManager.Services.TransitionToBGM(BgmMusicName);
        // e.g. InitialHP 200 with a fraction of 0.2 gives a jump-back amount of 40.
        _jumpBackHpLossThreshold = InitialHP * JumpBackHealthLossThreshold;
        _buffHpThreshold = InitialHP * BuffHealthThreshold;

        // This handler feeds both the jump-back and the buff checks.
        TookDamageNoDeath += OnTookDamageNoDeath;
    }

    /// <summary>
    /// Creates fresh state objects, each holding this boss, and resets the attack cycle. Spiral
    /// fire is queued, waypoint 1 is the first target, and the direction is backward, so the first
    /// SetNextWaypoint call steps to index 0.
    /// </summary>
    private void InitStateMachine()
    {
        _stateMachine = new StateMachine();
        _idleState = new GigaLupusIdleState(this);
        _howlState = new GigaLupusHowlState(this);
        _spiralFiringState = new GigaLupusSpiralFiringState(this);
        _movementState = new GigaLupusMovementState(this);
        _grenadeState = new GigaLupusGrenadeState(this);
        _grenadeAroundSelfState = new GigaLupusGrenadeAroundSelfState(this);
        _jumpBackState = new GigaLupusJumpBackState(this);
        _deathState = new GigaLupusDeathState(this);

        _nextAttackType = AttackType.SpiralFire;
        _currentWaypoint = 1;
        _isWaypointForward = false;
        _atFirstStep = true;
        _canEnterJumpBackState = true;
        _isBuffed = false;

        _currentRoomBossWaypoints = 
            LevelManager.Services.CurrentRoom.GetBossWaypoints(RoomSegments.WaypointCategory.Triangle);

        _movementState.SetTargetPosition(_currentRoomBossWaypoints[_currentWaypoint]);
        DestinationSetter.target = null;

        // No state is entered by this class until this one-second delay ends.
        StartCoroutine(Co_DelayGrenadeStateEntry());
    }

    /// <summary>
    /// Picks the next state from the type of the running one. A trace from the start gives:
    /// grenade, howl, spiral fire, movement, howl, grenade, idle, movement, howl, spiral fire, and
    /// so on. Jump back always returns to spiral fire. A running state not listed here, such as
    /// death, changes nothing.
    /// </summary>
    public void SwitchToNextState()
    {
        if (_stateMachine.CurrentlyRunningState is GigaLupusHowlState)
        {
            if (_nextAttackType == AttackType.SpiralFire)
            {
                // The count rises before the next grenade branch reads
                // ShouldThrowGrenadesAroundSelf; e.g. after the second spiral fire the count is 2,
                // so the following grenade queues grenades around self.
                _reachedSpiralingStateCount++;
                _stateMachine.ChangeState(_spiralFiringState);
                _nextAttackType = AttackType.Grenade;
                // The waypoint advances when spiral fire or a plain grenade starts, so the
                // movement state that follows already holds the new target.
                SetNextWaypoint();
            }
            else if (_nextAttackType == AttackType.Grenade)
            {
                _stateMachine.ChangeState(_grenadeState);
                _nextAttackType = ShouldThrowGrenadesAroundSelf
                    ? AttackType.GrenadeAroundSelf
                    : AttackType.SpiralFire;
                SetNextWaypoint();
            }
            else
            {
                // Grenades around self do not advance the waypoint, and their state goes straight
                // on to spiral fire.
                _stateMachine.ChangeState(_grenadeAroundSelfState);
                _nextAttackType = AttackType.SpiralFire;
            }
        }
        else if (_stateMachine.CurrentlyRunningState is GigaLupusSpiralFiringState)
        {
            _stateMachine.ChangeState(_movementState);
        }
        else if (_stateMachine.CurrentlyRunningState is GigaLupusIdleState)
        {
            _stateMachine.ChangeState(_movementState);
        }
        else if (_stateMachine.CurrentlyRunningState is GigaLupusGrenadeState)
        {
            // Only the opening grenade throw leads into a howl; later throws rest in idle first.
            if (_atFirstStep)
            {
                _stateMachine.ChangeState(_howlState);
                _atFirstStep = false;
            }
            else
            {
                _stateMachine.ChangeState(_idleState);
            }
        }
        else if (_stateMachine.CurrentlyRunningState is GigaLupusGrenadeAroundSelfState)
        {
            _reachedSpiralingStateCount++;
            _stateMachine.ChangeState(_spiralFiringState);
            _nextAttackType = AttackType.Grenade;
            SetNextWaypoint();
        }
        else if (_stateMachine.CurrentlyRunningState is GigaLupusMovementState)
        {
            _stateMachine.ChangeState(_howlState);
        }
        else if (_stateMachine.CurrentlyRunningState is GigaLupusJumpBackState)
        {
            // Damage is not summed during the jump itself, because summing is re-allowed only
            // here.
            _canEnterJumpBackState = true;
            _stateMachine.ChangeState(_spiralFiringState);
        }
    }

    /// <summary>
    /// Ping-pongs the index across the waypoint list, flipping direction at either end before
    /// stepping. With three waypoints, starting at index 1 and moving backward, the sequence is 0,
    /// then a flip to forward gives 1 and 2, then a flip back gives 1 and 0.
    /// </summary>
    private void SetNextWaypoint()
    {
        // move boss to the next waypoint
        // if the boss first came RIGHT, set the direction to RIGHT with _isWaypointForward = true
        // go all RIGHT until the last index
        // BACK from RIGHT
        if (_currentWaypoint >= _currentRoomBossWaypoints.Count - 1)
        {
            _isWaypointForward = false;
        }
        // then when the boss goes back at index 0, start boss going back to RIGHT
        else if (_currentWaypoint <= 0)
        {
            _isWaypointForward = true;
        }

        if (_isWaypointForward)
            _currentWaypoint++;
        else
            _currentWaypoint--;

        _movementState.SetTargetPosition(_currentRoomBossWaypoints[_currentWaypoint]);
    }

    /// <summary>
    /// Dead or game over halts all state updates; the death state's Execute is empty anyway.
    /// </summary>
    protected override void Update()
    {
        if (_isDead || GameplayManager.Services.GameState == GameplayManager.GameplayState.GameOver)
        {
            return;
        }

        _stateMachine.ExecuteStateUpdate();
    }

    /// <summary>
    /// Velocity is zeroed so the boss stands still while the attack trigger plays.
    /// </summary>
    public override void Attack()
    {
        base.Attack();

        Rigidbody2D.velocity = Vector2.zero;
        Animator.SetTrigger(ATTACK);
    }

    /// <summary>
    /// Forwards to whichever grenade state is running; in any other state the call does nothing.
    /// </summary>
    public void ThrowGrenade()
    {
        if (_stateMachine.CurrentlyRunningState is GigaLupusGrenadeState grenadeState)
        {
            grenadeState.ThrowGrenades();
        }
        else if (_stateMachine.CurrentlyRunningState is GigaLupusGrenadeAroundSelfState grenadeAroundSelfState)
        {
            grenadeAroundSelfState.ThrowGrenades();
        }
    }

    /// <summary>
    /// Stops the howl particles and turns off looping on every particle system under the dark aura,
    /// so those systems end after their current cycle instead of being cut off.
    /// </summary>
    public void StopVFXs()
    {
        HowlPrefab.Stop();

        var particleSystems = DarkAuraVFX.GetComponentsInChildren<ParticleSystem>();

        foreach (var particleSystem in particleSystems)
        {
            particleSystem.loop = false;
        }
    }

    public void Howl() => _howlState.Howl();
    public void FadeOutAura() => _howlState.DisableDarkAura();
    public void FadeInAura() => _howlState.EnableDarkAura();
    /// <summary>
    /// Any exception from the feedback, such as an unassigned reference, is caught and only logged.
    /// </summary>
    public void PlayHowlFeedback()
    {
        try
        {
            HowlFeedback.PlayFeedbacks();
        }
        catch
        {
            Debug.Log("Something went wrong on Howl Feedback");
        }
    }

    public void OnAnimationFinished()
    {
        ((IBossState)_stateMachine.CurrentlyRunningState).OnAnimationFinished();
    }

    /// <summary>
    /// Used on Animation Event
    /// </summary>
    public void ReturnToDefaultMaterial() => _deathState.ReturnToDefaultMaterial();

    /// <summary>
    /// Base death runs first, then the death state is entered, and progression of 1 is reported for
    /// the unlock key.
    /// </summary>
    public override void Die(bool directKill = true)
    {
        base.Die(directKill);
        _stateMachine.ChangeState(_deathState);

        ProgressionManager.Services.UpdateProgression(GlobalKeys.UNLOCKABLES.DRACULA, 1);
    }

    public void UpdateIsRunning()
    {
        var velocity = Rigidbody2D.velocity;
        // Running means either velocity component exceeds 0.05 in magnitude, e.g. (0.03, -0.06)
        // counts as running.
        var isRunning = Mathf.Abs(velocity.x) > 0.05f || Mathf.Abs(velocity.y) > 0.05f;
        Animator.SetBool("isRunning", isRunning);
    }

    /// <summary>
    /// Faces the given target but places the howl effect by the player's side, so the two can
    /// disagree when the target and the player lie on opposite sides.
    /// </summary>
    public void UpdateFlipSpriteXFromDirectionToTarget(Transform target)
    {
        // In this class flipX true means facing right, as the velocity-based version also shows.
        SpriteRenderer.flipX = target.position.x > transform.position.x;

        // update howlPrefab position too
        HowlPrefab.transform.localPosition = PlayerRef.GetPlayerPosition().x > transform.position.x
            ? new Vector3(-0.35f, 0.7f, 0f)
            : new Vector3(0.35f, 0.7f, 0f);
    }

    public void UpdateFlipSpriteXFromDirectionToPlayer()
    {
        SpriteRenderer.flipX = PlayerRef.GetPlayerPosition().x > transform.position.x;

        // update howlPrefab position too
        HowlPrefab.transform.localPosition = PlayerRef.GetPlayerPosition().x > transform.position.x
            ? new Vector3(-0.35f, 0.7f, 0f)
            : new Vector3(0.35f, 0.7f, 0f);
    }

    public void ResetFlipSprite() => SpriteRenderer.flipX = false;


    /// <summary>
    /// An x velocity within plus or minus 0.1 leaves the facing unchanged, so small drift does not
    /// flip the sprite.
    /// </summary>
    public void UpdateFlipSpriteXFromVelocity()
    {
        if (Rigidbody2D.velocity.x >= 0.1f)
        {
            SpriteRenderer.flipX = true;
        }
        else if (Rigidbody2D.velocity.x <= -0.1f)
        {
            SpriteRenderer.flipX = false;
        }
    }

    public void ToggleHurtReaction(bool value)
    {
        _hurtReaction = value;
    }

    /// <summary>
    /// The hurt animation plays only while a state has switched the reaction on through
    /// ToggleHurtReaction.
    /// </summary>
    protected override bool CanPlayHurtAnimation()
    {
        return _hurtReaction;
    }

    // Delay the Boss's entry to Grenade State for 1 sec after Boss's instantiation
    // to give time for the grenade throw dummies to be deleted
    private IEnumerator Co_DelayGrenadeStateEntry()
    {
        yield return new WaitForSeconds(1f);
        _stateMachine.ChangeState(_grenadeState);
    }

    /// <summary>
    /// Damage is summed only while jump back is allowed, then both thresholds are tested. e.g. with
    /// InitialHP 200 and a fraction of 0.2, hits of 25 and 15 reach 40 and start a jump back, which
    /// resets the sum.
    /// </summary>
    public void OnTookDamageNoDeath(float damage)
    {
        if (_canEnterJumpBackState)
        {
            _accumulatedDamage += damage;
        }
        
        if (ReachedJumpBackThreshold) OnReachedJumpBackThreshold();
        // The buff check can fire once at most, since it sets _isBuffed.
        if (ReachedBuffThreshold) OnReachedBuffThreshold();
    }

    /// <summary>
    /// Clears the sum and blocks further summing until the jump-back state hands over to spiral
    /// fire. It also ends the opening phase, so a later grenade throw rests in idle instead of
    /// howling.
    /// </summary>
    private void OnReachedJumpBackThreshold()
    {
        _accumulatedDamage = 0f;
        _canEnterJumpBackState = false;

        if (_atFirstStep)
        {
            _atFirstStep = false;
        }
        
        _stateMachine.ChangeState(_jumpBackState);
    }

    private void OnReachedBuffThreshold()
    {
        _isBuffed = true;
    }

    /// <summary>
    /// Pushes the boss straight away from the player at JumpBackForce and sets the stopping
    /// deceleration. flipX is set when moving left, which by the velocity convention means the boss
    /// keeps facing the player while sliding back. If the boss and the player share a position, the
    /// normalized direction is zero and the boss does not move.
    /// </summary>
    private void JumpBack()
    {
        var playerPosition = PlayerRef.GetPlayerPosition();
        _stoppingDeceleration = JumpingDeceleration;
        Vector2 directionToPlayer = transform.position - playerPosition;
        Rigidbody2D.velocity = directionToPlayer.normalized * JumpBackForce;
        SpriteRenderer.flipX = directionToPlayer.x < 0f;
    }

    /// <summary>
    /// True on even counts from 2 onward: counts 2, 4 and 6 queue grenades around self after the
    /// next grenade throw.
    /// </summary>
    private bool ShouldThrowGrenadesAroundSelf => _reachedSpiralingStateCount > 0 && _reachedSpiralingStateCount % 2 == 0;
    public bool ReachedJumpBackThreshold => _canEnterJumpBackState && _accumulatedDamage >= _jumpBackHpLossThreshold;
    /// <summary>
    /// The test is strictly below: with an amount of 40, an HP of exactly 40 is not yet buffed.
    /// </summary>
    public bool ReachedBuffThreshold => !_isBuffed && HP < _buffHpThreshold;
    public int CurrentGrenadeThrownCount => _isBuffed ? BuffedGrenadeThrownCount : GrenadeThrownCount;
    public float CurrentIdleDuration => _isBuffed ? BuffedIdleDuration : IdleDuration;
}
