/*
 * Walks the boss along a path to a target transform and switches to its next state once it is
 * within 0.25 units of that target. SetTargetPosition must be called before Enter. Enter hands
 * that transform to the destination setter, and Execute reads its position every frame.
 * IsPathfinding is true from Enter until Exit.
 */
using Pathfinding;
using UnityEngine;

public class GigaLupusMovementState : IBossState
{
    private readonly GigaLupusBoss _gigaLupusBoss;
    private readonly AIDestinationSetter _destinationSetter;
    private readonly Transform _transform;
    private readonly Animator _animator;

    private Transform _targetTransform;

    public GigaLupusMovementState(GigaLupusBoss gigaLupusBoss)
    {
        _gigaLupusBoss = gigaLupusBoss;
        _destinationSetter = _gigaLupusBoss.DestinationSetter;
        _transform = gigaLupusBoss.transform;
        _animator = _gigaLupusBoss.Animator;
    }

    public void SetTargetPosition(Transform targetTransform)
    {
        _targetTransform = targetTransform;
    }

    public void Enter()
    {
        _gigaLupusBoss.IsPathfinding = true;
        _destinationSetter.target = _targetTransform;

        _gigaLupusBoss.UpdateFlipSpriteXFromDirectionToTarget(_targetTransform);
        _gigaLupusBoss.ToggleHurtReaction(true);

        _animator.Play("GigaLupus_WalkW");
    }

    public void Execute()
    {
        if (Vector2.Distance(_targetTransform.position, _transform.position) <= 0.25f)
        {
            _gigaLupusBoss.SwitchToNextState();
        }
        else
        {
            // While the boss has not yet arrived, its running flag is refreshed every frame.
            _gigaLupusBoss.UpdateIsRunning();
        }
    }

    public void OnAnimationFinished()
    {
    }

    public void Exit()
    {
        _gigaLupusBoss.IsPathfinding = false;
    }
}
