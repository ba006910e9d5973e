/*
 * Drives the boss across the room as a timed charge. It first runs to the middle destination on
 * its own side, optionally detours to the center to play a knife-throw animation, then runs to the
 * opposite middle destination and plays the end-charge animation. One coroutine sequences these
 * legs by waiting on ReachedDestination or the shared time-out flag. A second coroutine polls
 * every 0.2 seconds with a circle cast and decides whether Execute steers the rigidbody directly
 * or leaves movement to the A* components. OnAnimationFinished is the hand-off from animation
 * events: it releases the knife wait or, after the final leg, requests the delayed switch to the
 * movement state.
 */
using CalveDex.Utilities;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class ApacheJoeChargeAcrossRoomState : IBossState
{
    private ApacheJoeBoss _apacheJoeBoss;
    private Transform middleLeftDestination, middleRightDestination;
    private Rigidbody2D _rigidbody;
    private int _environmentLayer;
    private bool _willEndCharge = false;
    private bool _isStopping = false;
    private bool _isUsingPathfinding = false;
    private bool _finishedThrowingKnives = false;
    private bool _initializedPosition = false;

    private Transform _targetDestination;
    private Vector2 _desiredVelocity;
    private float _chargeMovementModifier = 1f;

    /// <summary>
    /// Measured on the XY plane only, so the Z of the target transform is ignored; being within
    /// 0.75 units counts as arrival.
    /// </summary>
    private bool ReachedDestination => ((Vector2)(_targetDestination.position - _apacheJoeBoss.transform.position)).magnitude < 0.75f;

    private CalveDex.Managers.EnemyContactDamageTrigger _enemyContactDamageTrigger;

    private Coroutine _chargeAcrossRoomRoutine;
    private Coroutine _handleUpdatingPathRoutine;

    public ApacheJoeChargeAcrossRoomState(ApacheJoeBoss apacheJoeBoss, float chargeMovementModifier)
    {
        _apacheJoeBoss = apacheJoeBoss;
        _rigidbody = apacheJoeBoss.Rigidbody2D;
        middleLeftDestination = _apacheJoeBoss.MiddleLeftDestination;
        middleRightDestination = _apacheJoeBoss.MiddleRightDestination;
        // Bitmask of both layers, so the circle casts only hit colliders on Environment or Gate.
        _environmentLayer = LayerMask.GetMask("Environment") | LayerMask.GetMask("Gate");
        _chargeMovementModifier = chargeMovementModifier;
        _enemyContactDamageTrigger = _apacheJoeBoss.GetComponentInChildren<CalveDex.Managers.EnemyContactDamageTrigger>();
        // The cast radius matches the boss's circle collider, so a clear cast means the body fits
        // through; other collider types fall back to 0.15.
        if (_apacheJoeBoss.EnvironmentCollider2D is CircleCollider2D circleCollider)
        {
            _colliderRadius = circleCollider.radius;
        }
        else
        {
            _colliderRadius = 0.15f;
        }
    }

    public void Enter()
    {
        _apacheJoeBoss.ToggleInvunerabilityIndicator(true);
        // The first leg heads to the middle destination on the side the boss already occupies.
        SetupTargetDestination(_apacheJoeBoss.IsOnLeftOrTopSide ? middleLeftDestination : middleRightDestination);

        // Pathfinding runs at the same boosted charge speed and targets the shared TargetTransform
        // that SetupTargetDestination moves, so both movement modes chase one point.
        _apacheJoeBoss.AIPath.maxSpeed = _apacheJoeBoss.finalSpeed * _chargeMovementModifier;
        _apacheJoeBoss.DestinationSetter.target = _apacheJoeBoss.TargetTransform;

        _chargeAcrossRoomRoutine = _apacheJoeBoss.StartCoroutine(Co_ChargeAcrossRoomState());
        
        //Enable Charge Effects
        _apacheJoeBoss.SetCharging(true);
        _apacheJoeBoss.StartChargeAnimation();
        _apacheJoeBoss.ToggleChargeTrailVFX(true);
        _apacheJoeBoss.ToggleHurtReaction(false);

        _enemyContactDamageTrigger.Knockback = _apacheJoeBoss.ChargeKnockback;
        // Paired with DecrementInvincibilityCounter in Exit, so the counter stays balanced across
        // each Enter and Exit.
        _apacheJoeBoss.IncrementInvincibilityCounter();
        _apacheJoeBoss.SetIsRunning(true);
        // Per-charge flags are reset here because the same state object is reused on every entry.
        _currentTime = 0f;
        _chargeTimesUp = false;
        _isStopping = false;
        _willEndCharge = false;
        _finishedThrowingKnives = false;
        // Starts only when no handle is held; Exit nulls the handle so the next Enter starts a
        // fresh path coroutine.
        if (_handleUpdatingPathRoutine == null)
        {
            _handleUpdatingPathRoutine = _apacheJoeBoss.StartCoroutine(Co_HandleUpdatingPath());
        }
        Debug.Log("Apache Current State: ChargeAcrossRoom State");
    }

    public void Execute()
    {
        if (_isUsingPathfinding == false)
        {
            if (_isStopping)
            {
                _apacheJoeBoss.ApplyStoppingFriction();
            }
            else
            {
                // Eases toward _desiredVelocity. For example, with acceleration 10 at 60 fps the
                // lerp factor is about 0.17, so each frame closes about a sixth of the remaining
                // gap.
                _rigidbody.velocity = Vector2.Lerp(_rigidbody.velocity, _desiredVelocity, Time.deltaTime * _apacheJoeBoss.ChargeAtPlayerAcceleration);
            }
        }
        else
        {
            // Under pathfinding the A* components move the body, so only the facing is updated,
            // from the actual velocity.
            _apacheJoeBoss.FlipSpriteX(_rigidbody.velocity.x >= 0);
        }

        if (_chargeTimesUp == false)
        {
            _currentTime += Time.deltaTime;
        }

        // The timer counts up once to ChargeAcrossTheRoomDuration and then latches _chargeTimesUp,
        // which makes each remaining distance-or-timeout wait in the sequence pass at once.
        if (_currentTime >= _apacheJoeBoss.ChargeAcrossTheRoomDuration && _chargeTimesUp == false)
        {
            _chargeTimesUp = true;
            _currentTime = 0;
        }
    }

    public void Exit()
    {
        _apacheJoeBoss.ToggleInvunerabilityIndicator(false);

        _apacheJoeBoss.SetCharging(false);
        _apacheJoeBoss.ToggleChargeTrailVFX(false);
        _apacheJoeBoss.ToggleHurtReaction(true);
        // Leaves pathfinding enabled and restores normal speed for the state that follows.
        _apacheJoeBoss.IsPathfinding = true;

        _apacheJoeBoss.AIPath.maxSpeed = _apacheJoeBoss.finalSpeed;

        _enemyContactDamageTrigger.Knockback = 0;
        _apacheJoeBoss.DecrementInvincibilityCounter();

        // Both coroutines run on the boss MonoBehaviour, so they must be stopped here or they
        // would keep steering after the state changes.
        if (_chargeAcrossRoomRoutine != null)
        {
            _apacheJoeBoss.StopCoroutine(_chargeAcrossRoomRoutine);
        }
        _chargeAcrossRoomRoutine = null;
        if (_handleUpdatingPathRoutine != null)
        {
            _apacheJoeBoss.StopCoroutine(_handleUpdatingPathRoutine);
        }
        _handleUpdatingPathRoutine = null;
    }

    public void OnAnimationFinished()
    {
        // _willEndCharge is set only after the last leg, so the same callback either ends the
        // whole charge or signals that the center knife throw finished.
        if (_willEndCharge)
        {
            _apacheJoeBoss.DelaySwitchToMovementState();
        }
        else
        {
            _finishedThrowingKnives = true;
        }
    }

    private IEnumerator Co_ChargeAcrossRoomState()
    {
        // The side is captured once at the start, so the final leg targets the side opposite the
        // starting one even after the boss has moved.
        var isOnLeftOrBottomSide = _apacheJoeBoss.IsOnLeftOrTopSide;
        yield return new WaitUntil(() => ReachedDestination || _chargeTimesUp);

        if (_apacheJoeBoss.AddedThrowKnivesCenterState)
        {
            SetupTargetDestination(_apacheJoeBoss.CenterDestination);
            yield return new WaitUntil(() => ReachedDestination || _chargeTimesUp); //Go to Center position to throw knives

            // _isStopping makes Execute apply friction, and it pauses the path coroutine while the
            // attack animation plays.
            _isStopping = true;
            _apacheJoeBoss.Animator.SetTrigger("attackFromCenter");
            // This wait ignores the timer, so it ends only when OnAnimationFinished runs.
            yield return new WaitUntil(() => _finishedThrowingKnives); // Wait till it finish throwing
            _isStopping = false;
            _apacheJoeBoss.StartChargeAnimation();
        }

        SetupTargetDestination(isOnLeftOrBottomSide ? middleRightDestination : middleLeftDestination);
        yield return new WaitUntil(() => ReachedDestination || _chargeTimesUp);

        _isStopping = true;

        // The handle is cleared because the routine ends on its own, so Exit skips StopCoroutine.
        _chargeAcrossRoomRoutine = null;
        _willEndCharge = true;
        _apacheJoeBoss.EndChargeAnimation();
    }

    private void SetupTargetDestination(Transform target)
    {
        _targetDestination = target;
        // The target transform is moved rather than replaced, because DestinationSetter already
        // points at it.
        _apacheJoeBoss.TargetTransform.position = target.position;

        _apacheJoeBoss.FlipSpriteX(_targetDestination.position.x - _apacheJoeBoss.transform.position.x >= 0);
    }

    private float _currentTime = 0f;
    private bool _chargeTimesUp = false;
    private float _colliderRadius = 0f;

    private IEnumerator Co_HandleUpdatingPath()
    {
        // Loops until Exit stops it; while stopping it yields each frame without casting.
        while (true)
        {
            if (!_isStopping)
            {
                //Setup to Check if got obstacles in between
                Vector2 currentPos = _apacheJoeBoss.transform.position;
                Vector2 targetPosDiff = (Vector2)_apacheJoeBoss.TargetTransform.position - currentPos;
                Vector2 dir = targetPosDiff.normalized;

                // Casts the collider-sized circle toward the target over the full distance. Any
                // hit on those layers means a straight run would collide, so pathfinding takes
                // over.
                RaycastHit2D hit = Physics2D.CircleCast(currentPos, _colliderRadius, dir, targetPosDiff.magnitude, _environmentLayer);
                _isUsingPathfinding = (hit.collider != null);
                _apacheJoeBoss.IsPathfinding = _isUsingPathfinding;
                if (_isUsingPathfinding == false) //No obstacles
                {
                    // The desired velocity refreshes only every 0.2 seconds, so Execute eases
                    // toward a direction that can lag slightly behind the boss's position.
                    _desiredVelocity = dir * (_apacheJoeBoss.finalSpeed * _chargeMovementModifier);
                    _apacheJoeBoss.FlipSpriteX(dir.x >= 0);
                }
                yield return new WaitForSeconds(0.2f);
            }
            else
            {
                yield return null;
            }
        }
    }
}
