/*
 * Runs a boss enemy through a state machine of movement, knife-throwing, three kinds of charge,
 * and death states, and reacts to health loss by changing its attacks. OnEnable loads the room
 * center and six waypoints, builds and enters the states, turns fractional HP settings into
 * absolute health values, and subscribes to damage events. Update ticks the running state each
 * frame unless the boss is dead or the game is over. The state objects call back into the public
 * methods here to fire knives, drive animation and VFX, and request state switches. Damage events
 * feed a resettable counter that triggers the charge-away state and set flags that add knives,
 * swap the knife prefab, and enable center throws and double-cast charges.
 */
using System.Collections;
using DG.Tweening;
using MackySoft.SerializeReferenceExtensions;
using CalveDex.Managers;
using CalveDex.StateMachine;
using Pathfinding;
using UnityEngine;

public class ApacheJoeBoss : Enemy, IHaveBgmMusic
{
    [SerializeField] private ShotgunWeapon _throwingKnives;
    /// <summary>
    /// The fire offset is the aim direction scaled by this X value plus world up scaled by the Y
    /// value. For example, aim (1,0) with .1 and 0 gives an offset of (0.1, 0).
    /// </summary>
    [SerializeField] private float _fireOffsetX = .1f;
    [SerializeField] private float _fireOffsetY = 0f;

    private StateMachine _stateMachine;

    private ApacheJoeMovementState _movementState;
    private ApacheJoeKnivesThrowState _knivesThrowState;
    private ApacheJoeChargeAtPlayerState _chargeAtPlayerState;
    private ApacheJoeChargeAcrossRoomState _chargeAcrossRoomState;
    private ApacheJoeChargeAwayFromPlayerState _chargeAwayFromPlayerState;
    private ApacheJoeDeathState _deathState;

    private bool _isCharging;
    /// <summary>
    /// Read by CanPlayHurtAnimation and set through ToggleHurtReaction. It starts false, so no hurt
    /// animation plays until a caller turns it on.
    /// </summary>
    private bool _hurtReaction;

    [field: SerializeField, Min(0)]
    public float MovementDuration { get; private set; } = 3f;
    [field: SerializeField, Min(0)]
    public float ChargeKnockback { get; private set; } = 30000;
    [Header("Movement Settings")]
    [SerializeField, Min(0)] private float _chargeMovementModifier = 3f;
    [field: SerializeField, Min(0)]
    public float ChargeAtPlayerDuration { get; private set; } = 3f;

    [field: SerializeField, Min(0)]
    public float ChargeAcrossTheRoomDuration { get; private set; } = 3f;

    [field: SerializeField, Min(0)]
    public float ChargeAtPlayerResetTargetWaitTime { get; private set; } = .25f;

    [field: SerializeField, Min(0)]
    public float ChargeAtPlayerDoubleCastWaitTime { get; private set; } = .25f;

    [field: SerializeField, Min(0)]
    public float ChargeAtPlayerDoubleCastChance { get; private set; } = .33f;

    [field: SerializeField, Min(0)]
    public float ChargeAtPlayerTargetDestinationDistance { get; private set; } = 2f;

    [field: SerializeField, Min(0)]
    public float ChargeAtPlayerAcceleration { get; private set; } = 5f;

    [field: SerializeField, Min(0)]
    public float MinimumChargeAwayFromPlayerDistance { get; private set; } = 1.5f;

    #region 8-Way Movement Pattern

    [Header("Movement Pattern Settings")]
    [Min(30), SerializeField][Tooltip("The angle that helps find the corner locations for the '<' movement")] private float _diagonalAngle = 45;
    [Range(.2f, .8f), Tooltip("The percentage at which the width of the whole movement area is used for the charging path")]
    [SerializeField] private float _chargeTravelPercentage = .8f;
    [Range(0, 6), SerializeField] private float _travelWidth = 6;
    [Range(0, 8), SerializeField] private float _travelDiagonal = 8;

    /// <summary>
    /// Filled by GetMovementDestinationsFromRoom. If the room has fewer than six angle-bracket
    /// waypoints, these keep whatever they held before, null on a first enable.
    /// </summary>
    private Transform _centerDestination;

    private Transform _topLeftDestination;
    private Transform _middleLeftDestination;
    private Transform _bottomLeftDestination;

    private Transform _topRightDestination;
    private Transform _middleRightDestination;
    private Transform _bottomRightDestination;

    /// <summary>
    /// Set in OnEnable to the opposite of endless mode. It picks whether IsOnLeftOrTopSide compares
    /// X or Y.
    /// </summary>
    private bool _useHorizontalMovementPattern = false;
    /// <summary>
    /// Set true on every enable and cleared by the first IsOnLeftOrTopSide read, which then returns
    /// a coin flip.
    /// </summary>
    private bool _overrideWithRandomSide = false;
    [SerializeField] private bool _symmetricDiagonal;

    #endregion
    #region HP Thresholds

    /// <summary>
    /// Damage summed only while not charging away, reset to zero whenever the charge-away threshold
    /// fires.
    /// </summary>
    private float _accumulatedDamage;
    #region Charge Away From Player HP Threshold

    [Min(0)]
    [SerializeField] private int _originalKnifeThrowCount = 3;
    [Min(0)]
    [SerializeField] private int _firstKnifeBuffThrowCount = 6;
    [Min(0)]
    [SerializeField] private int _secondKnifeBuffThrowCount = 12;

    [Header("HP Threshold Settings")]
    [SerializeField, Range(0, 1)] private float _chargeAwayFromPlayerStateHPThreshold = .2f;
    private float _chargeAwayFromPlayerStateHealthThreshold;
    public bool IsChargingAwayFromPlayer { get; set; }
    /// <summary>
    /// Compares damage taken since the last reset, not remaining HP, and uses &gt;=. It can fire
    /// again after each reset once the flag is cleared.
    /// </summary>
    private bool HasReachedChargeAwayFromPlayerThreshold => !IsChargingAwayFromPlayer && _accumulatedDamage >= _chargeAwayFromPlayerStateHealthThreshold;
    #endregion
    #region Add Throw Knives Center State HP Threshold

    [Header("Knives Settings")]
    [SerializeField]
    private BulletEnemyWeapon _slowDebuffThrowingKnifePrefab;

    [SerializeField, Range(0, 1)] private float _addThrowKnivesCenterStateHPThreshold = .5f;
    private float _addThrowKnivesCenterStateHealthThreshold;
    public bool AddedThrowKnivesCenterState { get; set; }
    /// <summary>
    /// Uses remaining HP with a strict &lt;. With InitialHP 1000 and .5, it becomes true only once
    /// HP drops below 500.
    /// </summary>
    public bool HasReachedAddThrowKnivesCenterStateThreshold => !AddedThrowKnivesCenterState && HP < _addThrowKnivesCenterStateHealthThreshold;
    #endregion
    #region Buff Diagonal Knife Throws HP Thresholds

    [SerializeField, Range(0, 1)] private float _firstKnifeThrowBuffHPThreshold = .5f;
    private float _firstKnifeThrowBuffHealthThreshold;

    [SerializeField, Range(0, 1)] private float _secondKnifeThrowBuffHPThreshold = .33f;
    private float _secondKnifeThrowBuffHealthThreshold;
    /// <summary>
    /// If one hit crosses both buff thresholds, OnTookDamageNoDeath applies the first buff and then
    /// the second. The second count is what remains.
    /// </summary>
    private bool HasReachedFirstKnifeThrowBuffThreshold => !_hasFirstKnifeThrowCountBuff && HP < _firstKnifeThrowBuffHealthThreshold;
    private bool HasReachedSecondKnifeThrowBuffThreshold => !_hasSecondKnifeThrowCountBuff && HP < _secondKnifeThrowBuffHealthThreshold;
    private bool _hasFirstKnifeThrowCountBuff;
    private bool _hasSecondKnifeThrowCountBuff;
    #endregion
    #region Double Cast Charge at Player HP Threshold

    [SerializeField, Range(0, 1)] private float _doubleCastChargePlayerHPThreshold = .33f;
    private float _doubleCastChargePlayerHealthThreshold;
    public bool AddedDoubleCastChargePlayer { get; set; }
    private bool HasReachedDoublCastChargePlayerThreshold => !AddedDoubleCastChargePlayer && HP < _doubleCastChargePlayerHealthThreshold;
    /// <summary>
    /// Rolls a new random number on every read. It is false until the flag is set, then true with
    /// roughly ChargeAtPlayerDoubleCastChance probability, so read it once per decision.
    /// </summary>
    public bool DoubleCastChargeAtPlayer => AddedDoubleCastChargePlayer && UnityEngine.Random.Range(0f, 1f) <= ChargeAtPlayerDoubleCastChance;
    #endregion
    #endregion

    #region VFX and other Dependencies

    [Header("VFX Dependencies")]
    [SerializeField]
    private Transform _chargeVFXSpawnPoint;

    [SerializeField]
    private TrailRenderer _trailRenderer;

    [SerializeField]
    private GameObject _smokeTrailVFX;

    [SerializeField]
    private GameObject _chargeVFX;
    [SerializeField]
    private GameObject _KnifeStormVFX;
    [SerializeField]
    private GameObject _InvunerabilityIndicatoVFX;

    #endregion

    #region Debug

    [Header("Debug Settings")]
    [SerializeField]
    private bool _viewMovementPattern;

    #endregion

    [Header("Music Settings")]
    [SerializeField]
    private string _bgmMusicName = "Renfield - Ruined Souls";

    /// <summary>
    /// Handle for a pending delayed switch to movement. Null means none is pending, which lets
    /// DelaySwitchToMovementState start at most one.
    /// </summary>
    private Coroutine _delayMovementSwitchRoutine;

    public ShotgunWeapon ThrowingKnives => _throwingKnives;
    public Transform CenterDestination => _centerDestination;
    public Transform TopLeftDestination => _topLeftDestination;
    public Transform MiddleLeftDestination => _middleLeftDestination;
    public Transform BottomLeftDestination => _bottomLeftDestination;
    public Transform TopRightDestination => _topRightDestination;
    public Transform MiddleRightDestination => _middleRightDestination;
    public Transform BottomRightDestination => _bottomRightDestination;

    /// <summary>
    /// This getter has a side effect: its first read after enable returns a random side and clears
    /// the override. After that, in horizontal mode it is true when the room center lies to the
    /// right of the boss. In vertical mode it is true when the center lies below the boss.
    /// </summary>
    public bool IsOnLeftOrTopSide
    {
        get
        {
            if (_overrideWithRandomSide)
            {
                return GetRandomOverridedSide();
            }

            if (_useHorizontalMovementPattern)
            {
                return CenterDestination.position.x > CenterPosition.x;
            }
            else
            {
                return CenterDestination.position.y < CenterPosition.y;
            }
        }
    }

    public string BgmMusicName => _bgmMusicName;

    protected override void OnEnable()
    {
        base.OnEnable();
        _overrideWithRandomSide = true;
        _useHorizontalMovementPattern = !LevelManager.Services.EndlessMode;
        // Waypoints are loaded before InitStateMachine enters the movement state, so that state
        // starts with this room's destinations.
        GetMovementDestinationsFromRoom();
        InitStateMachine();

        AudioManager.Services.TransitionToBGM(_bgmMusicName, false);

        // Recomputed from InitialHP on every enable. These absolute values are what the HasReached
        // properties compare against.
        _chargeAwayFromPlayerStateHealthThreshold = InitialHP * _chargeAwayFromPlayerStateHPThreshold;
        _addThrowKnivesCenterStateHealthThreshold = InitialHP * _addThrowKnivesCenterStateHPThreshold;
        _firstKnifeThrowBuffHealthThreshold = InitialHP * _firstKnifeThrowBuffHPThreshold;
        _secondKnifeThrowBuffHealthThreshold = InitialHP * _secondKnifeThrowBuffHPThreshold;
        _doubleCastChargePlayerHealthThreshold = InitialHP * _doubleCastChargePlayerHPThreshold;
        // Resets the knife count to the base value, undoing any buff left from before.
        _throwingKnives.SetBulletNumber(_originalKnifeThrowCount);

        // Detaches the target transform from its parent so it no longer follows that parent's
        // movement.
        TargetTransform.parent = null;

        TookDamageNoDeath += OnTookDamageNoDeath;
    }

    protected override void Update()
    {
        // The base Update is not called. While dead or at game over, the running state stops
        // receiving updates.
        if (_isDead || GameplayManager.Services.GameState == GameplayManager.GameplayState.GameOver)
        {
            return;
        }

        _stateMachine.ExecuteStateUpdate();
    }

    /// <summary>
    /// Pushes the player away from the boss center with an 8000 impulse and keeps them immobilized
    /// for 0.25 s. The decrement only runs if the coroutine is not stopped first.
    /// </summary>
    private IEnumerator Co_ImmobilizePlayer(CharacterController player)
    {
        var diff = (Vector2)(player.transform.position - CenterPosition);
        player.GetPlayerRigidbody().AddForce(diff.normalized * 8000.0f, ForceMode2D.Impulse);
        player.IncrementImmobilizeCount();
        yield return new WaitForSeconds(.25f);
        player.DecrementImmobilizeCount();
    }

    private void InitStateMachine()
    {
        // A fresh machine and fresh state objects are built on each enable, so no state data
        // carries over between enables.
        _stateMachine = new StateMachine();
        _movementState = new ApacheJoeMovementState(this);
        _knivesThrowState = new ApacheJoeKnivesThrowState(this);
        _chargeAtPlayerState = new ApacheJoeChargeAtPlayerState(this, _chargeMovementModifier);
        _chargeAcrossRoomState = new ApacheJoeChargeAcrossRoomState(this, _chargeMovementModifier);
        _chargeAwayFromPlayerState = new ApacheJoeChargeAwayFromPlayerState(this, _chargeMovementModifier);
        _deathState = new ApacheJoeDeathState(this);
        _stateMachine.ChangeState(_movementState);
    }

    
    public override void Attack()
    {
        base.Attack();
        // Zeroes velocity before triggering the attack animation so the boss does not slide during
        // it.
        Rigidbody2D.velocity = Vector2.zero;
        Animator.SetTrigger("attack");
    }

    public void ThrowKnives()
    {
        // Aims from the boss center to the player, but picks sprite flip by comparing against the
        // transform position. The sprite faces right when the player is at or right of it.
        var unitVectorToPlayer = (Vector2)(PlayerRef.GetPlayerPosition() - CenterPosition);
        unitVectorToPlayer.Normalize();
        var castPos = GetPlayer().GetPlayerPosition();
        FlipSpriteX(castPos.x >= transform.position.x);
        _throwingKnives.SetAim(unitVectorToPlayer);
        _throwingKnives.SetFirePosOffset(unitVectorToPlayer * _fireOffsetX + Vector2.up * _fireOffsetY);
        _throwingKnives.Fire(_data);
        AudioManager.Services.PlaySfx("ApacheJoe_KnifeAttack", AudioManager.Services.BossSoundEffectsList);
    }

    /// <summary>
    /// Raises the count only for this volley and restores it right after Fire returns. For example,
    /// 6 + 2 extra fires 8, then the count goes back to 6.
    /// </summary>
    public void ThrowKnivesAfterChargeAway(int extraKnives)
    {
        var originalBulletNumber = _throwingKnives.BulletNumber;
        _throwingKnives.SetBulletNumber(originalBulletNumber + extraKnives);
        var unitVectorToPlayer = (Vector2)(PlayerRef.GetPlayerPosition() - CenterPosition);
        unitVectorToPlayer.Normalize();
        var castPos = GetPlayer().GetPlayerPosition();
        FlipSpriteX(castPos.x >= transform.position.x);
        _throwingKnives.SetAim(unitVectorToPlayer);
        _throwingKnives.SetFirePosOffset(unitVectorToPlayer * _fireOffsetX + Vector2.up * _fireOffsetY);
        _throwingKnives.Fire(_data);
        _throwingKnives.SetBulletNumber(originalBulletNumber);
        AudioManager.Services.PlaySfx("ApacheJoe_KnifeAttack", AudioManager.Services.BossSoundEffectsList);
    }

    public void ThrowKnivesFromCenter()
    {
        var originalBulletNumber = _throwingKnives.BulletNumber;
        // Mathf.RoundToInt rounds halves to even, so a count of 3 becomes 4 (from 4.5), 6 becomes
        // 9, and 12 becomes 18. Four cardinal volleys then fire, each offset .35 from the boss, so
        // a count of 6 throws 36 knives in total.
        _throwingKnives.SetBulletNumber(Mathf.RoundToInt(originalBulletNumber * 1.5f));
        var unitVectorToPlayer = (Vector2)(PlayerRef.GetPlayerPosition() - CenterPosition);
        unitVectorToPlayer.Normalize();
        _throwingKnives.SetAim(Vector3.left);
        _throwingKnives.SetFirePosOffset(Vector3.left * .35f);
        _throwingKnives.Fire(_data);
        _throwingKnives.SetAim(Vector3.right);
        _throwingKnives.SetFirePosOffset(Vector3.right * .35f);
        _throwingKnives.Fire(_data);
        _throwingKnives.SetAim(Vector3.up);
        _throwingKnives.SetFirePosOffset(Vector3.up * .35f);
        _throwingKnives.Fire(_data);
        _throwingKnives.SetAim(Vector3.down);
        _throwingKnives.SetFirePosOffset(Vector3.down * .35f);
        _throwingKnives.Fire(_data);
        _throwingKnives.SetBulletNumber(originalBulletNumber);
        AudioManager.Services.PlaySfx("ApacheJoe_KnifeAttack", AudioManager.Services.BossSoundEffectsList);
    }

    /// <summary>
    /// Every state this machine runs must implement IBossState, or the cast throws.
    /// </summary>
    public void OnAnimationFinished()
    {
        ((IBossState)_stateMachine.CurrentlyRunningState).OnAnimationFinished();
    }

    /// <summary>
    /// Ignores the call while a delayed switch is already pending.
    /// </summary>
    public void DelaySwitchToMovementState()
    {
        if (_delayMovementSwitchRoutine == null)
        {
            _delayMovementSwitchRoutine = StartCoroutine(Co_DelaySwitchToMovementState());
        }
    }

    private IEnumerator Co_DelaySwitchToMovementState()
    {
        // After the wait, the switch happens only if the boss is still throwing knives or charging
        // across the room. A state change in the meantime, such as a damage-triggered charge-away,
        // cancels it.
        yield return new WaitForSeconds(.25f);

        IState state = _stateMachine.CurrentlyRunningState;

        if(state is ApacheJoeKnivesThrowState || state is ApacheJoeChargeAcrossRoomState)
        {
            SwitchToMovementState();
        }

        // Clearing the handle lets the next DelaySwitchToMovementState call start a new wait.
        _delayMovementSwitchRoutine = null;
    }

    public void TryToStopDelayMovementSwitchCoroutine()
    {
        if(_delayMovementSwitchRoutine != null)
        {
            StopCoroutine(_delayMovementSwitchRoutine);
        }

        _delayMovementSwitchRoutine = null;
    }

    public void FlipSpriteX(bool value)
    {
        SpriteRenderer.flipX = value;
    }

    public void SetIsRunning(bool value = true)
    {
        Animator.SetBool("isRunning", value);
    }

    public void SetCharging(bool value)
    {
        _isCharging = value;
    }

    public void StartChargeAnimation()
    {
        Animator.SetTrigger("chargeStart");
        ChargeVFX();
    }

    public void EndChargeAnimation()
    {
        Animator.SetTrigger("chargeEnd");
    }

    public CharacterController GetPlayer()
    {
        return PlayerRef;
    }

    public void SwitchToMovementState()
    {
        var currentState = _stateMachine.CurrentlyRunningState;

        // Charge-at-player and charge-away states cannot be left through this call. The
        // charge-across state is not protected.
        if(currentState is ApacheJoeChargeAtPlayerState || currentState is ApacheJoeChargeAwayFromPlayerState)
        {
            return;
        }

        _stateMachine.ChangeState(_movementState);
    }

    public void SwitchToKnivesThrowState()
    {
        var currentState = _stateMachine.CurrentlyRunningState;

        if (currentState is ApacheJoeChargeAtPlayerState || currentState is ApacheJoeChargeAwayFromPlayerState)
        {
            return;
        }

        _stateMachine.ChangeState(_knivesThrowState);
    }

    /// <summary>
    /// Unlike the movement and knife switches, the three charge switches have no guard and replace
    /// whatever state is running.
    /// </summary>
    public void SwitchToChargeAtPlayerState()
    {
        _stateMachine.ChangeState(_chargeAtPlayerState);
    }

    public void SwitchToChargeAcrossRoomState()
    {
        _stateMachine.ChangeState(_chargeAcrossRoomState);
    }

    public void SwitchToChargeAwayFromPlayerState()
    {
        _stateMachine.ChangeState(_chargeAwayFromPlayerState);
    }

    public void ToggleChargeTrailVFX(bool value)
    {
        _trailRenderer.emitting = value;
    }

    public void ToggleHurtReaction(bool value)
    {
        _hurtReaction = value;
    }

    protected override bool CanPlayHurtAnimation()
    {
        return _hurtReaction;
    }

    /// <summary>
    /// The base Die runs first, then the death state takes over the machine.
    /// </summary>
    public override void Die(bool directKill = true)
    {
        base.Die(directKill);
        _stateMachine.ChangeState(_deathState);
    }

    public void GetMovementDestinationsFromRoom()
    {
        // Waypoint order is fixed: indices 0–2 are top, middle and bottom left; indices 3–5 are
        // the same on the right. With fewer than six waypoints the method returns before touching
        // any destination, including the center.
        var waypoints = LevelManager.Services.CurrentRoom.GetBossWaypoints(RoomSegments.WaypointCategory.AngleBracket);
        if (waypoints.Count < 6)
        {
            return;
        }

        _centerDestination = LevelManager.Services.CurrentRoom.BossPos;

        _topLeftDestination = waypoints[0];
        _middleLeftDestination = waypoints[1];
        _bottomLeftDestination = waypoints[2];

        _topRightDestination = waypoints[3];
        _middleRightDestination = waypoints[4];
        _bottomRightDestination = waypoints[5];
    }

    public void OnTookDamageNoDeath(float damage)
    {
        // While charging away, damage is not counted. HasReachedChargeAwayFromPlayerThreshold is
        // also false then, so a second charge-away cannot start mid-charge.
        if (!IsChargingAwayFromPlayer)
        {
            _accumulatedDamage += damage;
        }

        if (HasReachedChargeAwayFromPlayerThreshold)
        {
            OnReachedChargeAwayFromPlayerThreshold();
        }

        if (HasReachedAddThrowKnivesCenterStateThreshold)
        {
            OnReachedAddThrowKnivesCenterStateThreshold();
        }

        if (HasReachedFirstKnifeThrowBuffThreshold)
        {
            OnReachedFirstKnifeThrowBuffThreshold();
        }

        if (HasReachedSecondKnifeThrowBuffThreshold)
        {
            OnReachedSecondKnifeThrowBuffThreshold();
        }

        if (HasReachedDoublCastChargePlayerThreshold)
        {
            OnReachedDoublCastChargePlayerThreshold();
        }
    }
    
    /// <summary>
    /// The flag is set and the counter cleared before switching. Accumulation then stays blocked
    /// until IsChargingAwayFromPlayer is set false again.
    /// </summary>
    public void OnReachedChargeAwayFromPlayerThreshold()
    {
        IsChargingAwayFromPlayer = true;
        _accumulatedDamage = 0;
        SwitchToChargeAwayFromPlayerState();
    }

    public void OnReachedAddThrowKnivesCenterStateThreshold()
    {
        AddedThrowKnivesCenterState = true;
    }

    public void OnReachedFirstKnifeThrowBuffThreshold()
    {
        _hasFirstKnifeThrowCountBuff = true;
        _throwingKnives.SetBulletNumber(_firstKnifeBuffThrowCount);
    }

    /// <summary>
    /// Besides raising the count, this swaps every later knife to the slow-debuff prefab.
    /// </summary>
    public void OnReachedSecondKnifeThrowBuffThreshold()
    {
        _hasSecondKnifeThrowCountBuff = true;
        _throwingKnives.SetBulletNumber(_secondKnifeBuffThrowCount);
        _throwingKnives.SetBulletPrefab(_slowDebuffThrowingKnifePrefab);
    }

    public void OnReachedDoublCastChargePlayerThreshold()
    {
        AddedDoubleCastChargePlayer = true;
    }

    void OnDrawGizmos()
    {
        // Draws only the six side waypoints, not the center.
        if (_viewMovementPattern)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(_middleLeftDestination.position, .25f);
            Gizmos.DrawWireSphere(_middleRightDestination.position, .25f);
            Gizmos.DrawWireSphere(_topRightDestination.position, .25f);
            Gizmos.DrawWireSphere(_bottomRightDestination.position, .25f);
            Gizmos.DrawWireSphere(_topLeftDestination.position, .25f);
            Gizmos.DrawWireSphere(_bottomLeftDestination.position, .25f);
        }
    }

    /// <summary>
    /// Shows the smoke trail for four seconds. If ChargeVFX runs again within that time, the
    /// earlier coroutine still turns the trail off on its own schedule.
    /// </summary>
    private IEnumerator SmokeTrailsOnVFX()
    { 
        _smokeTrailVFX.SetActive(true);
        yield return new WaitForSeconds(4);
         _smokeTrailVFX.SetActive(false);
    }

    public void ChargeVFX()
    {
        // Spawned at the boss position but parented to the spawn point, so it follows that
        // transform afterwards.
        Instantiate(_chargeVFX, transform.position, Quaternion.identity, _chargeVFXSpawnPoint);
        StartCoroutine(SmokeTrailsOnVFX());
    }
    public void KnifeVFX()
    {
        Instantiate(_KnifeStormVFX, transform.position, Quaternion.identity, _chargeVFXSpawnPoint);
    }
    public void ToggleInvunerabilityIndicator(bool toggle)
    {
        _InvunerabilityIndicatoVFX.SetActive(toggle);
    }

    public bool GetRandomOverridedSide()
    {
        // Clears the override so only the first side query per enable is random. The result is
        // true when the roll exceeds .5.
        _overrideWithRandomSide = false;
        return Random.Range(0f, 1f) > .5f;
    }
}
