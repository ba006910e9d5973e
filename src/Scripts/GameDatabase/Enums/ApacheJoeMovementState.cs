/*
 * Movement phase of the Apache Joe boss: it walks a fixed eight-step route on the boss's current
 * side, then hands over to knife throwing or, after the eighth step, to charging at the player.
 * Enter picks the destination for _curDestinationIndex, Execute steers and decides when the step
 * is done, and Exit advances the index. A coroutine started in Enter re-checks every 0.2 s whether
 * the straight line is blocked, choosing between direct velocity steering and the pathfinder.
 */
using UnityEngine;
using CalveDex.StateMachine;
using System.Collections;
using System.Collections.Generic;


public class ApacheJoeMovementState : IBossState
{
    private ApacheJoeBoss _apacheJoeBoss;

    private Rigidbody2D _rigidbody;

    private Transform[] _leftOrTopSideDestinations;
    private Transform[] _rightOrBottomSideDestinations;

    private Transform _currentDestination;
    private int _curDestinationIndex;
    /// <summary>
    /// Set when the step ends by arrival or timeout. Exit advances the route only then, so leaving
    /// early repeats the same destination.
    /// </summary>
    private bool _reachedDestination;

    private bool _isStopping;

    private bool _isUsingPathfinding;
    private Vector2 _desiredVelocity;
    private int _environmentLayer;
    private float _currentMovementTime;

    private Coroutine _handleUpdatingPathRoutine;

    public ApacheJoeMovementState(ApacheJoeBoss apacheJoeBoss)
    {
        _apacheJoeBoss = apacheJoeBoss;

        _rigidbody = apacheJoeBoss.Rigidbody2D;
        // Bitwise OR merges both layer masks so the line check hits environment and gates.
        _environmentLayer = LayerMask.GetMask("Environment") | LayerMask.GetMask("Gate");

        SetupMovementDestinations();
    }

    public void Enter()
    {
        _currentDestination = _apacheJoeBoss.IsOnLeftOrTopSide
            ? _leftOrTopSideDestinations[_curDestinationIndex]
            : _rightOrBottomSideDestinations[_curDestinationIndex];

        _currentMovementTime = 0;

        Vector3 destPosition = _currentDestination.position;
        // The pathfinder's target is the boss's own TargetTransform, moved onto the waypoint.
        _apacheJoeBoss.TargetTransform.position = destPosition;
        _apacheJoeBoss.DestinationSetter.target = _apacheJoeBoss.TargetTransform;

        Vector3 direction = destPosition - _apacheJoeBoss.transform.position;
        _apacheJoeBoss.FlipSpriteX(direction.x > 0);

        _isStopping = false;
        _isUsingPathfinding = false;
        _reachedDestination = false;
        _apacheJoeBoss.SetIsRunning(true);

        // Guarded so that re-entering without Exit does not start a second checker.
        if (_handleUpdatingPathRoutine == null)
        {
            _handleUpdatingPathRoutine = _apacheJoeBoss.StartCoroutine(Co_HandleUpdatingPath());
        }

        Debug.Log("Apache Current State: Movement State");
    }

    public void Execute()
    {
        Vector2 moveDir = _currentDestination.position - _apacheJoeBoss.transform.position;
        _currentMovementTime += Time.deltaTime;

        // Being within 0.3 units counts as arrived.
        if (moveDir.magnitude > 0.3f)
        {
            if (!_isUsingPathfinding)
            {
                // Only direct steering is applied here; when the line is blocked the pathfinder
                // moves the boss. E.g. acceleration 5 at 0.02 s per frame closes 10% of the gap to
                // _desiredVelocity each frame.
                _rigidbody.velocity = Vector2.Lerp(_rigidbody.velocity, _desiredVelocity, Time.deltaTime * _apacheJoeBoss.ChargeAtPlayerAcceleration);
            }
            
            _apacheJoeBoss.FlipSpriteX(moveDir.x >= 0);

            // The timeout makes a blocked or slow approach still end the step after
            // MovementDuration seconds.
            if (_currentMovementTime >= _apacheJoeBoss.MovementDuration)
            {
                _reachedDestination = true;

                // Indices 0-6 lead to a knife throw, and index 7 to a charge.
                if (_curDestinationIndex < 7)
                {
                    _apacheJoeBoss.SwitchToKnivesThrowState();
                }
                else
                {
                    _apacheJoeBoss.SwitchToChargeAtPlayerState();
                }
            }
        }
        else
        {
            _reachedDestination = true;

            if (_curDestinationIndex < 7)
            {
                _apacheJoeBoss.SwitchToKnivesThrowState();
            }
            else
            {
                _apacheJoeBoss.SwitchToChargeAtPlayerState();
            }
        }
    }

    public void Exit()
    {
        if (_handleUpdatingPathRoutine != null)
        {
            _apacheJoeBoss.StopCoroutine(_handleUpdatingPathRoutine);
        }
        _handleUpdatingPathRoutine = null;

        if (_reachedDestination)
        {
            // After index 7 the route wraps to 0, so the charge happens once per eight steps.
            if (_curDestinationIndex < 7)
            {
                _curDestinationIndex++;
            }
            else
            {
                _curDestinationIndex = 0;
            }
        }
    }

    public void OnAnimationFinished()
    {
        
    }

    public void SetupMovementDestinations()
    {
        // Both routes go top, middle, bottom, middle twice, so the boss sweeps its side vertically
        // and back.
        _leftOrTopSideDestinations = new Transform[8];
        _rightOrBottomSideDestinations = new Transform[8];

        _leftOrTopSideDestinations[0] = _apacheJoeBoss.TopLeftDestination;
        _leftOrTopSideDestinations[1] = _apacheJoeBoss.MiddleLeftDestination;
        _leftOrTopSideDestinations[2] = _apacheJoeBoss.BottomLeftDestination;
        _leftOrTopSideDestinations[3] = _apacheJoeBoss.MiddleLeftDestination;
        _leftOrTopSideDestinations[4] = _apacheJoeBoss.TopLeftDestination;
        _leftOrTopSideDestinations[5] = _apacheJoeBoss.MiddleLeftDestination;
        _leftOrTopSideDestinations[6] = _apacheJoeBoss.BottomLeftDestination;
        _leftOrTopSideDestinations[7] = _apacheJoeBoss.MiddleLeftDestination;

        _rightOrBottomSideDestinations[0] = _apacheJoeBoss.TopRightDestination;
        _rightOrBottomSideDestinations[1] = _apacheJoeBoss.MiddleRightDestination;
        _rightOrBottomSideDestinations[2] = _apacheJoeBoss.BottomRightDestination;
        _rightOrBottomSideDestinations[3] = _apacheJoeBoss.MiddleRightDestination;
        _rightOrBottomSideDestinations[4] = _apacheJoeBoss.TopRightDestination;
        _rightOrBottomSideDestinations[5] = _apacheJoeBoss.MiddleRightDestination;
        _rightOrBottomSideDestinations[6] = _apacheJoeBoss.BottomRightDestination;
        _rightOrBottomSideDestinations[7] = _apacheJoeBoss.MiddleRightDestination;
    }

    private IEnumerator Co_HandleUpdatingPath()
    {
        while (true)
        {
            if (!_isStopping)
            {
                Vector2 point = (Vector2)_apacheJoeBoss.transform.position;

                Vector2 targetPosTmp = _currentDestination.position;
                Vector2 direction = targetPosTmp - point;
                Vector2 directionNormalized = direction.normalized;

                // A circle of radius 0.15 is cast over the full distance to the destination; any
                // environment or gate hit switches to pathfinding.
                RaycastHit2D hit = Physics2D.CircleCast(point, 0.15f, directionNormalized, direction.magnitude, _environmentLayer);
                _isUsingPathfinding = hit.collider != null;
                _apacheJoeBoss.IsPathfinding = _isUsingPathfinding;

                if (!_isUsingPathfinding)
                {
                    // Recomputed on each check, so the direct velocity stays aimed at the
                    // destination as the boss moves.
                    _desiredVelocity = directionNormalized * _apacheJoeBoss.finalSpeed;
                    _apacheJoeBoss.FlipSpriteX(directionNormalized.x >= 0);
                }
                else
                {
                    _apacheJoeBoss.AIPath.maxSpeed = _apacheJoeBoss.finalSpeed;
                }

                yield return new WaitForSeconds(0.2f);
            }
            else
            {
                // While stopping, it waits one frame at a time without casting.
                yield return null;
            }
        }
    }
}
