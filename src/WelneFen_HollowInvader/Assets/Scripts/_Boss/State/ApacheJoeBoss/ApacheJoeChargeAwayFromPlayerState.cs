/*
 * Sends the boss on one straight run to the wall point farthest from the room's center, on the
 * side away from the player, then turns it toward the player for a knife-throw animation.
 * GetTargetDestination casts circles from the boss in the direction from the player through the
 * center, and at that direction rotated by up to 90 degrees either way. It keeps the hit farthest
 * from the center. Enter sets the velocity once, and Execute triggers SetupKnifeThrow on arrival
 * or time-out, then applies friction. The animation's end switches to the charge-across-room
 * state.
 */
using CalveDex.Utilities;
using UnityEngine;

public class ApacheJoeChargeAwayFromPlayerState : IBossState
{
    private ApacheJoeBoss _apacheJoeBoss;
    private bool _endedCharge = false; 
    private Transform _targetDestination;
    private float _chargeMovementModifier = 1f;
    private int _environmentLayer;
    private float _colliderRadius = 0f;

    /// <summary>
    /// Measured on the XY plane; being within 0.5 units counts as arrival.
    /// </summary>
    private bool CloseToTargetPosition => ((Vector2)(_targetDestination.position - _apacheJoeBoss.transform.position)).magnitude < 0.5f;

    public ApacheJoeChargeAwayFromPlayerState(ApacheJoeBoss apacheJoeBoss, float chargeMovementModifier)
    {
        _apacheJoeBoss = apacheJoeBoss;
        _chargeMovementModifier = chargeMovementModifier;
        _environmentLayer = LayerMask.GetMask("Environment") | LayerMask.GetMask("Gate");
        _targetDestination = _apacheJoeBoss.TargetTransform;
    }

    public void Enter()
    {
        _apacheJoeBoss.ToggleInvunerabilityIndicator(true);
        if (_apacheJoeBoss.AIPath != null)
        {
            // Pathfinding is turned off so the single velocity set below carries the boss in a
            // straight line.
            _apacheJoeBoss.IsPathfinding = false;
        }

        var targetDestination = GetTargetDestination();
        Vector2 vectorToPosition = targetDestination - _apacheJoeBoss.transform.position;

        _targetDestination.position = targetDestination;

        // The charge velocity is set only here; afterwards Execute only calls
        // ApplyStoppingFriction, once the charge has ended.
        _apacheJoeBoss.Rigidbody2D.velocity = vectorToPosition.normalized * (_apacheJoeBoss.finalSpeed * _chargeMovementModifier);
        _apacheJoeBoss.FlipSpriteX(vectorToPosition.x >= 0);

        _apacheJoeBoss.SetCharging(true);
        _apacheJoeBoss.StartChargeAnimation();

        _currentTime = 0f;
        _chargeTimesUp = false;
        _endedCharge = false;
        _apacheJoeBoss.ToggleChargeTrailVFX(true);
        _apacheJoeBoss.ToggleHurtReaction(false);
        _apacheJoeBoss.IncrementInvincibilityCounter();

        // The radius is refreshed from a circle collider on each entry; with any other collider it
        // keeps its last value, which starts at 0.
        if (_apacheJoeBoss.EnvironmentCollider2D is CircleCollider2D circleCollider)
        {
            _colliderRadius = circleCollider.radius;
        }
        Debug.Log("Apache Current State: ChargeAwayFromPlayer State");
    }

    public void Execute()
    {
        if (_endedCharge)
        {
            _apacheJoeBoss.ApplyStoppingFriction();
        }
        else
        {
            // SetupKnifeThrow sets _endedCharge, so this branch fires the animation trigger only
            // once per entry.
            if (CloseToTargetPosition || _chargeTimesUp)
            {
                SetupKnifeThrow();
            }
        }

        if (_chargeTimesUp == false)
        {
            _currentTime += Time.deltaTime;
        }

        // The time-out reuses ChargeAcrossTheRoomDuration, the same limit as the across-room
        // charge.
        if (_currentTime >= _apacheJoeBoss.ChargeAcrossTheRoomDuration && _chargeTimesUp == false)
        {
            _chargeTimesUp = true;
            _currentTime = 0;
        }
    }

    public void Exit()
    {
        _apacheJoeBoss.ToggleInvunerabilityIndicator(false);
        if (_apacheJoeBoss.AIPath != null)
        {
            _apacheJoeBoss.IsPathfinding = true;
        }
        _apacheJoeBoss.SetCharging(false);
        _apacheJoeBoss.ToggleChargeTrailVFX(false);
        _apacheJoeBoss.ToggleHurtReaction(true);
        if (_apacheJoeBoss.AIPath != null)
        {
            _apacheJoeBoss.AIPath.maxSpeed = _apacheJoeBoss.MovementSpeed;
        }

        _apacheJoeBoss.IsChargingAwayFromPlayer = false;

        _apacheJoeBoss.DecrementInvincibilityCounter();

        _apacheJoeBoss.TryToStopDelayMovementSwitchCoroutine();
    }

    public void OnAnimationFinished()
    {
        // Animation callbacks that arrive before the charge ends are ignored.
        if (_endedCharge)
        {
            _apacheJoeBoss.SwitchToChargeAcrossRoomState();
        }
    }

    public Vector3 GetTargetDestination()
    {
        Vector2 centerPos = _apacheJoeBoss.CenterPosition;
        Vector2 playerPos = _apacheJoeBoss.PlayerRef.GetPlayerPosition();

        // Points from the player through the center; if the player stands exactly on
        // CenterPosition, this is zero and normalizes to zero.
        Vector2 oppositeDirection = centerPos - playerPos;
        Vector2 oppositeDirectionNometalized = oppositeDirection.normalized;

        //Initialize by starting with 0 degrees difference
        Vector2 farthestPoint = GetRaycastHitPointFromTargetDirection(oppositeDirectionNometalized);

        //Get Farthest Vector2 position from RaycastHit by Rotating up and down from the center
        for (float degrees = 45; degrees <= 90; degrees += 45)
        {
            // Runs for 45 and then 90 degrees, casting both ways, so with the first cast that
            // makes five candidates. It keeps whichever hit lies farthest from CenterPosition.
            Vector2 hitPoint = GetRaycastHitPointFromTargetDirection(oppositeDirectionNometalized, -degrees);
            if ((centerPos - hitPoint).sqrMagnitude > (centerPos - farthestPoint).sqrMagnitude)
            {
                farthestPoint = hitPoint;
            }

            hitPoint = GetRaycastHitPointFromTargetDirection(oppositeDirectionNometalized, degrees);
            if ((centerPos - hitPoint).sqrMagnitude > (centerPos - farthestPoint).sqrMagnitude)
            {
                farthestPoint = hitPoint;
            }
        }

        //If The Distance Of Destination from player is within range just return destination
        var distanceFromPlayer = (centerPos - farthestPoint).magnitude;
        // The distance is measured from CenterPosition to the chosen point; reaching
        // MinimumChargeAwayFromPlayerDistance accepts it.
        if (distanceFromPlayer >= _apacheJoeBoss.MinimumChargeAwayFromPlayerDistance)
        {
            return farthestPoint;
        }

        //It means the destination is too close.
        //Try shifting position closer to the player's position
        for (float degrees = 30; degrees <= 60; degrees += 30)
        {
            //Negative Angle
            Vector2 hitPoint = GetRaycastHitPointFromTargetDirection(oppositeDirectionNometalized, -degrees);
            // Adds casts at plus and minus 30 and 60 degrees, again replacing the pick only with a
            // point farther from the center, so the result is never nearer the center than before.
            if ((centerPos - hitPoint).sqrMagnitude > (centerPos - farthestPoint).sqrMagnitude)
            {
                farthestPoint = hitPoint;
            }
            //Positive Angle
            hitPoint = GetRaycastHitPointFromTargetDirection(oppositeDirectionNometalized, degrees);
            if ((centerPos - hitPoint).sqrMagnitude > (centerPos - farthestPoint).sqrMagnitude)
            {
                farthestPoint = hitPoint;
            }
        }
        return farthestPoint;
    }

    public Vector2 GetRaycastHitPointFromTargetDirection(Vector2 originalDirection, float degrees = 0f)
    {
        Vector2 originPosition = _apacheJoeBoss.transform.position;

        var adjustedVectorDirection = originalDirection;
        if (Mathf.Approximately(degrees, 0f) == false)
        {
            adjustedVectorDirection = MathHelper.RotateByDegrees(originalDirection, degrees);
        }

        // The unlimited cast length finds any wall on the two layers in that direction; with no
        // hit, the boss's own position is returned as the candidate.
        RaycastHit2D hit = Physics2D.CircleCast(originPosition, _colliderRadius, adjustedVectorDirection, Mathf.Infinity, _environmentLayer);
        if (hit.transform != null)
        {
            return hit.point;
        }
        else
        {
            return originPosition;
        }
    }


    private float _currentTime = 0f;

    private bool _chargeTimesUp = false;

    public void SetupKnifeThrow()
    {
        _endedCharge = true;
        var currentPlayerPos = _apacheJoeBoss.GetPlayer().GetPlayerPosition();
        // Faces the player before the throw, even though the run headed away from them.
        _apacheJoeBoss.FlipSpriteX(currentPlayerPos.x >= _apacheJoeBoss.transform.position.x);
        _apacheJoeBoss.Animator.SetTrigger("attackAfterChargeAway");
    }
}
