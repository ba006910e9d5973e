/*
 * Runs the boss on foot to the room corner nearest its position, with heavier mass and both
 * colliders on. It switches to the queued next state once IsCloseToTargetPosition reports arrival,
 * and Exit restores the original mass.
 */
using CalveDex.StateMachine;
using System.Linq;
using MoreLinq;
using UnityEngine;

public class DraculaMoveToCornerState : IBossState
{
    private readonly DraculaBoss _draculaBoss;

    private bool _isSwitchingToMistForm;
    private bool _isSwitchingFromMistForm;

    public DraculaMoveToCornerState(DraculaBoss draculaBoss)
    {
        _draculaBoss = draculaBoss;
    }

    public void Enter()
    {
        var closestCornerTransform = GetClosestWaypoint();
        _draculaBoss.TargetTransform = closestCornerTransform;
        _draculaBoss.DestinationSetter.target = _draculaBoss.TargetTransform;

        _draculaBoss.ResumeRunning();

        _draculaBoss.HurtboxCollider2D.enabled = true;
        _draculaBoss.EnvironmentCollider2D.enabled = true;
        _draculaBoss.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
        _draculaBoss.Rigidbody2D.mass = _draculaBoss.HeavierMass;
        _draculaBoss.ToggleHurtReaction(false);
        _draculaBoss.Animator.SetTrigger("isRunning");

        _draculaBoss.UpdateFlipSpriteX_LookAtTargetTransform();
    }

    private Transform GetClosestWaypoint()
    {
        Vector2 curPos = _draculaBoss.transform.position;
        // MinBy yields every corner tied for the least distance, and First takes the first; an
        // empty corner list makes First throw.
        return _draculaBoss.RoomCornerTransforms.MinBy(w => 
            ((Vector2)w.position - curPos).magnitude
        ).First();
    }

    public void Execute()
    {
        if (_draculaBoss.IsCloseToTargetPosition())
        {
            // Returning here skips the facing update on the frame the state is left.
            _draculaBoss.SwitchToQueuedNextState();
            return;
        }

        _draculaBoss.UpdateFlipSpriteX_LookAtTargetTransform();
    }

    public void OnAnimationFinished() { }

    public void Exit()
    {
        _draculaBoss.Rigidbody2D.mass = _draculaBoss.OriginalMass;

    }
}
