/*
 * Boss state that runs to a boss waypoint and switches to firing once close to it. When
 * ShouldFindNewRetreatPosition is set, Enter picks the four-sides waypoint nearest the player and
 * derives an aim direction from where that waypoint sits among the others. It then updates the gun
 * and feeds the aim to the animator. Pathfinding targets the waypoint at finalSpeed scaled by
 * RetreatMovementSpeedModifier, and Exit resets the speed to finalSpeed.
 */
using CalveDex.Managers;
using CalveDex.StateMachine;
using MoreLinq;
using Pathfinding;
using System.Linq;
using UnityEngine;

public class TeddyLoboRetreatState : IBossState
{
    private static readonly int ANIMATOR_AIM_X = Animator.StringToHash("aimX");
    private static readonly int ANIMATOR_AIM_Y = Animator.StringToHash("aimY");

    private readonly TeddyLoboBoss _teddyLoboBoss;
    private readonly AIDestinationSetter _destinationSetter;
    private readonly Animator _animator;
    private Transform _targetDestination;

    public TeddyLoboRetreatState(TeddyLoboBoss teddyLoboBoss)
    {
        _teddyLoboBoss = teddyLoboBoss;
        _destinationSetter = _teddyLoboBoss.DestinationSetter;
        _animator = _teddyLoboBoss.Animator;
    }

    public void Enter()
    {
        // When the flag is false, the waypoint chosen on an earlier Enter is reused, so some
        // earlier Enter must have taken this branch.
        if (_teddyLoboBoss.ShouldFindNewRetreatPosition)
        {
            Vector2 playerPos = _teddyLoboBoss.PlayerRef.transform.position;
            var roomSegments = LevelManager.Services.CurrentRoom.GetBossWaypoints(RoomSegments.WaypointCategory.FourSides);
            // MinBy can yield several equally near waypoints; First keeps one of them.
            _targetDestination = roomSegments
                .MinBy(t => (((Vector2)t.position) - playerPos).magnitude)
                .First();
            
            // With exactly two waypoints, the aim points horizontally toward the other one. For
            // example, a target at x=5 and the other at x=-5 gives left.
            if (roomSegments.Count == 2)
            {
                var wayPointConnector = roomSegments.First(w => w != _targetDestination);
                _teddyLoboBoss.AimDirection = _targetDestination.position.x > wayPointConnector.position.x ? Vector2.left : Vector2.right;
            }
            else if(roomSegments.All(w => _targetDestination.position.x >= w.position.x))
            { 
                _teddyLoboBoss.AimDirection = Vector2.left;
            }
            else if(roomSegments.All(w => _targetDestination.position.x <= w.position.x))
            { 
                _teddyLoboBoss.AimDirection = Vector2.right;
            }
            else if(roomSegments.All(w => _targetDestination.position.y >= w.position.y))
            {
                _teddyLoboBoss.AimDirection = Vector2.down;
            }
            else
            {
                _teddyLoboBoss.AimDirection = Vector2.up;
            }

            _teddyLoboBoss.UpdateGun();
            _animator.SetFloat(ANIMATOR_AIM_X, _teddyLoboBoss.AimDirection.Value.x);
            _animator.SetFloat(ANIMATOR_AIM_Y, _teddyLoboBoss.AimDirection.Value.y);
        }

        Vector2 startPos = _teddyLoboBoss.transform.position;
        _destinationSetter.target = _targetDestination;
        _teddyLoboBoss.IsPathfinding = true;
        _teddyLoboBoss.AIPath.maxSpeed = _teddyLoboBoss.finalSpeed * _teddyLoboBoss.RetreatMovementSpeedModifier;

        _teddyLoboBoss.UpdateIsRunning();
        _teddyLoboBoss.UpdateFlipSpriteX(_targetDestination.position.x > startPos.x);

        _teddyLoboBoss.ToggleHurtReaction(true);
    }

    public void Execute()
    {
        Vector2 startPos = _teddyLoboBoss.transform.position;
        Vector2 endPos = _targetDestination.position;

        // Compares the full 2D distance to the waypoint against FireTriggerDistanceX. For example,
        // an offset of (3,4) is a distance of 5.
        if (Mathf.Abs((endPos - startPos).magnitude) < _teddyLoboBoss.FireTriggerDistanceX)
        {
            _teddyLoboBoss.SwitchToFiringState();
        }
        else
        {
            _teddyLoboBoss.UpdateIsRunning();
            _teddyLoboBoss.UpdateFlipSpriteX(endPos.x > startPos.x);
        }
    }

    public void OnAnimationFinished() { }

    public void Exit() 
    {
        _teddyLoboBoss.AIPath.maxSpeed = _teddyLoboBoss.finalSpeed;
    }
}
