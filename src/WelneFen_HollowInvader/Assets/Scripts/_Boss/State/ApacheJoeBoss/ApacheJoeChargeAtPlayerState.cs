/*
 * Makes the boss dash at the player in short straight legs, each aimed at a point a fixed distance
 * along the line toward the player or just short of a wall. It falls back to A* pathfinding when a
 * wall lies between the boss and the player. Co_ChargeAtPlayerFull runs one timed charge phase, or
 * two with DoubleCastChargeAtPlayer, then switches to the charge-across-room state. During a
 * phase, Co_ChargeAtPlayer pauses and re-aims whenever the boss reaches its point. Meanwhile
 * Co_CheckIfBlockedByObstacle polls every 0.25 seconds while pathfinding and returns to direct
 * legs once the line clears.
 */
using CalveDex.Utilities;
using System.Collections;
using UnityEngine;

public class ApacheJoeChargeAtPlayerState : IBossState
{
    private ApacheJoeBoss _apacheJoeBoss;
    private Rigidbody2D _rigidbody;
    private Transform _targetDestination;
    private float _chargeMovementModifier = 1f;
    private float _currentTime = 0f;
    private int _environmentLayer;
    private Vector2 _desiredVelocity;
    private bool _isUsingPathfinding = false, _isStopping = false, _isRunningState = false;

    /// <summary>
    /// Arrival only counts while steering directly, so pathfinding never triggers the pause and
    /// re-aim; unlike the other states, this distance includes Z.
    /// </summary>
    private bool CloseToTargetPosition => (_targetDestination.position - _apacheJoeBoss.transform.position).magnitude < 0.35f && _isUsingPathfinding == false;

    private Coroutine _chargeAtPlayerRoutine, _checkIfBlockedByObstacle;

    private CalveDex.Managers.EnemyContactDamageTrigger _enemyContactDamageTrigger;

    private float _colliderRadius = 0f;
    /// <summary>
    /// The aim point sits this far above the player's reported position.
    /// </summary>
    private float _targetHeightOffset = 0.145f;

    public ApacheJoeChargeAtPlayerState(ApacheJoeBoss apacheJoeBoss, float chargeMovementModifier) { 
        _apacheJoeBoss = apacheJoeBoss;
        _rigidbody = _apacheJoeBoss.Rigidbody2D;
        _chargeMovementModifier = chargeMovementModifier;
        _environmentLayer = LayerMask.GetMask("Environment") | LayerMask.GetMask("Gate");
        _targetDestination = _apacheJoeBoss.TargetTransform;
        _enemyContactDamageTrigger = _apacheJoeBoss.GetComponentInChildren<CalveDex.Managers.EnemyContactDamageTrigger>();
        //Very important for Checking against obstacles
        if (_apacheJoeBoss.EnvironmentCollider2D is CircleCollider2D circleCollider)
        {
            _colliderRadius = circleCollider.radius;
        }
        else
        {
            _colliderRadius = 0.15f;
        }
        //A* Pathfinding will constantly overwrite destination of target transform so we need to change the destinationsetter target and Update AIPath manually
    }

    public void Enter()
    {
        _apacheJoeBoss.ToggleInvunerabilityIndicator(true);
        // Pointing DestinationSetter at TargetTransform makes A* follow the same point that direct
        // steering uses.
        _apacheJoeBoss.DestinationSetter.target = _targetDestination;

        _currentTime = 0f;
        _isStopping = false;
        _isRunningState = true;
        // Aims before the coroutines start, so the first Execute already has a target.
        SetupNewTargetPos();

        if (_apacheJoeBoss.AIPath != null)
        {
            _apacheJoeBoss.DestinationSetter.target = _targetDestination;
            _apacheJoeBoss.AIPath.maxSpeed = _apacheJoeBoss.finalSpeed * _chargeMovementModifier;
        }
        _chargeAtPlayerRoutine = _apacheJoeBoss.StartCoroutine(Co_ChargeAtPlayerFull());

        _apacheJoeBoss.SetCharging(true);
        _apacheJoeBoss.StartChargeAnimation();

        _apacheJoeBoss.ToggleChargeTrailVFX(true);
        _apacheJoeBoss.ToggleHurtReaction(false);

        _checkIfBlockedByObstacle = _apacheJoeBoss.StartCoroutine(Co_CheckIfBlockedByObstacle());

        _apacheJoeBoss.IncrementInvincibilityCounter();
        _enemyContactDamageTrigger.Knockback = _apacheJoeBoss.ChargeKnockback;
        Debug.Log("Apache Current State: ChargeAtPlayer State");
    }

    public void Execute()
    {
        if (_isStopping)
        {
            _apacheJoeBoss.ApplyStoppingFriction();
        }
        else
        {
            // The direction is recomputed every frame from the boss toward TargetTransform, so
            // steering follows wherever SetupNewTargetPos last placed it.
            Vector2 vectorToPosition = _apacheJoeBoss.TargetTransform.position - _apacheJoeBoss.transform.position;
            _desiredVelocity = vectorToPosition.normalized * (_apacheJoeBoss.finalSpeed * _chargeMovementModifier);
            _rigidbody.velocity = Vector2.Lerp(_rigidbody.velocity, _desiredVelocity, Time.deltaTime * _apacheJoeBoss.ChargeAtPlayerAcceleration);
        }

        if (_isUsingPathfinding)
        {
            _apacheJoeBoss.FlipSpriteX(_rigidbody.velocity.x >= 0);
        }

        // The timer stops growing past ChargeAtPlayerDuration; Co_ChargeAtPlayer reads it to end
        // the phase.
        if (_currentTime > _apacheJoeBoss.ChargeAtPlayerDuration)
        {
            return;
        }

        _currentTime += Time.deltaTime;
    }


    public void Exit()
    {
        _apacheJoeBoss.ToggleInvunerabilityIndicator(false);

        if (_chargeAtPlayerRoutine != null)
        {
            _apacheJoeBoss.StopCoroutine(_chargeAtPlayerRoutine);
        }
        _chargeAtPlayerRoutine = null;
        if (_checkIfBlockedByObstacle != null)
        {
            _apacheJoeBoss.StopCoroutine(_checkIfBlockedByObstacle);
        }
        _checkIfBlockedByObstacle = null;

        // Leaves pathfinding off for the next state.
        _apacheJoeBoss.IsPathfinding = false;

        _apacheJoeBoss.DecrementInvincibilityCounter();
        _enemyContactDamageTrigger.Knockback = 0f;

        _isRunningState = true;
        _apacheJoeBoss.TryToStopDelayMovementSwitchCoroutine();
    }

    public void OnAnimationFinished()
    {
    }

    private IEnumerator Co_ChargeAtPlayerFull()
    {
        // The nested enumerator runs inline on the same coroutine, so the double charge starts
        // only after the first phase's loop ends.
        yield return Co_ChargeAtPlayer();

        //Double Charge
        if (_apacheJoeBoss.DoubleCastChargeAtPlayer)
        {
            // Between the two dashes the boss brakes and stops running for
            // ChargeAtPlayerDoubleCastWaitTime, then re-aims at the player's current position.
            _isStopping = true;
            _apacheJoeBoss.EndChargeAnimation();
            _apacheJoeBoss.SetIsRunning(false);
            Debug.Log("Is DoubleCasting ChargingAtPlayer");
            yield return new WaitForSeconds(_apacheJoeBoss.ChargeAtPlayerDoubleCastWaitTime);
            SetupNewTargetPos();
            _isStopping = false;
            _apacheJoeBoss.StartChargeAnimation();
            yield return Co_ChargeAtPlayer();
        }

        // Stops the obstacle poller before the switch and nulls both handles, so Exit skips them.
        if (_checkIfBlockedByObstacle != null)
        {
            _apacheJoeBoss.StopCoroutine(_checkIfBlockedByObstacle);
        }
        _checkIfBlockedByObstacle = null;
        _chargeAtPlayerRoutine = null;
        _apacheJoeBoss.SwitchToChargeAcrossRoomState();
    }
    
    private IEnumerator Co_ChargeAtPlayer()
    {
        // Resets the shared timer that Execute advances, so each phase gets the full duration.
        _currentTime = 0f;
        while (_currentTime < _apacheJoeBoss.ChargeAtPlayerDuration && _isRunningState)
        {
            // On arrival the boss brakes for ChargeAtPlayerResetTargetWaitTime, then aims a new
            // leg; the waiting time still counts toward the phase.
            if (CloseToTargetPosition)
            {
                _isStopping = true;
                _apacheJoeBoss.IsPathfinding = false;
                yield return new WaitForSeconds(_apacheJoeBoss.ChargeAtPlayerResetTargetWaitTime);
                SetupNewTargetPos();
                _isStopping = false;
            }
            yield return null;
        }
    }

    private void SetupNewTargetPos()
    {
        Vector2 currentPos = _apacheJoeBoss.transform.position;
        // Example: with the boss at (0,0) and the player at (3,4), the aim point is (3,4.145) and
        // dir is about (0.59,0.81). With a target distance of 2 and no hit, the leg ends near
        // (1.17,1.62).
        Vector2 targetPosDiff = (Vector2)_apacheJoeBoss.PlayerRef.GetPlayerPosition() + Vector2.up * _targetHeightOffset - currentPos;
        Vector2 dir = targetPosDiff.normalized;
        var targetDistance = _apacheJoeBoss.ChargeAtPlayerTargetDestinationDistance;

        // The cast length is the configured dash distance, not the distance to the player, so it
        // can stop short of the player or reach past them.
        RaycastHit2D hit = Physics2D.CircleCast(currentPos, _colliderRadius, dir, targetDistance, _environmentLayer);

        bool enableAIPath = false;
        var newPos = _apacheJoeBoss.TargetTransform.position;
        if (hit.collider != null)
        {
            Vector2 directionToHitPoint = (hit.point - currentPos);
            // If the hit is at most 0.1 units nearer than the aim point, the leg ends 0.2 units
            // before the hit. For example, aim 5 away and hit at 4.95 gives 4.95 - 5 = -0.05 >
            // -0.1, so a direct dash to 4.75. A nearer hit instead enables pathfinding and leaves
            // the target where it was.
            if (directionToHitPoint.magnitude - targetPosDiff.magnitude > -0.1f)
            {
                newPos = hit.point - dir * 0.2f;
                _desiredVelocity = directionToHitPoint.normalized * (_apacheJoeBoss.finalSpeed * _chargeMovementModifier);
            }
            else
            {
                enableAIPath = true;
            }
        }
        else
        {
            newPos = (Vector3)(currentPos + dir * targetDistance);
            _desiredVelocity = dir * (_apacheJoeBoss.finalSpeed * _chargeMovementModifier);
        }
        // Keeps the target's own Z so that only its XY position changes.
        newPos.z = _apacheJoeBoss.TargetTransform.position.z;
        _apacheJoeBoss.IsPathfinding = enableAIPath;
        _isUsingPathfinding = enableAIPath;
        _apacheJoeBoss.TargetTransform.position = newPos;

        _apacheJoeBoss.FlipSpriteX(dir.x >= 0);
    }

    private IEnumerator Co_CheckIfBlockedByObstacle()
    {
        while (_isRunningState)
        {
            // Blocks until pathfinding is active and the boss is not stopping, so no casts happen
            // during direct legs or pauses.
            yield return new WaitUntil(() => _isUsingPathfinding && !_isStopping); //Pathfind to player Only when necessary by checking constantly for obstacles
            Vector2 currentPos = _apacheJoeBoss.transform.position;
            Vector2 targetPosDiff = (Vector2)_apacheJoeBoss.PlayerRef.GetPlayerPosition() + Vector2.up * _targetHeightOffset - currentPos;
            Vector2 dir = targetPosDiff.normalized;
            RaycastHit2D hit = Physics2D.CircleCast(currentPos, _colliderRadius, dir, targetPosDiff.magnitude, _environmentLayer);
            _isUsingPathfinding = (hit.collider != null);

            _apacheJoeBoss.IsPathfinding = _isUsingPathfinding;
            // While blocked, A* chases the player's transform directly; once the line clears, it
            // points back at TargetTransform and a new straight leg is aimed.
            _apacheJoeBoss.DestinationSetter.target = _isUsingPathfinding ? _apacheJoeBoss.PlayerRef.transform : _targetDestination;
            if (_isUsingPathfinding == false)
            {
                SetupNewTargetPos();
            }
            //Otherwise it is using A* Pathfinding

            yield return new WaitForSeconds(0.25f);
        }
    }
}
