using CalveDex.StateMachine;
using UnityEngine;

public class LoboBodyguardInFormationState : IBossState
{
    private readonly LoboBodyguard _loboBodyguard;
    private readonly Animator _animator;
    private readonly Rigidbody2D _rigidbody2D;

    #region Constructor

    public LoboBodyguardInFormationState(LoboBodyguard loboBodyguard)
    {
        _loboBodyguard = loboBodyguard;
        _rigidbody2D = loboBodyguard.Rigidbody2D;
        _animator = loboBodyguard.Animator;
    }
    #endregion

    #region State Methods

    public void Enter()
    {
        _loboBodyguard.FaceTowardsPlayer = true;
        // Zeroing velocity stops motion carried over from the previous state. MovePosition drives
        // the bodyguard after this.
        _rigidbody2D.velocity = Vector2.zero;
    }

    public void Execute()
    {
        // Lerp uses deltaTime as t, so each frame it closes that fraction of the remaining gap. At
        // 60 fps that is about 1.7% per frame; the easing depends on frame rate, and t is clamped
        // to 1.
        float deltaTime = Time.deltaTime;

        // Lerp our angle towards the target angle
        _loboBodyguard.CurrentAngle = Mathf.Lerp(_loboBodyguard.CurrentAngle,
            _loboBodyguard.TargetAngle, deltaTime);

        // Get our position and our owners position (Position of the enemy)
        var myPos = (Vector2)_loboBodyguard.transform.position;
        var ownerPos = (Vector2)_loboBodyguard.Owner.position;

        // Get our direction and the position we want to move towards
        var direction = (Vector2)LoboBodyguard.RotateDirection(Vector3.up, _loboBodyguard.CurrentAngle);
        var targetPos = ownerPos + direction * _loboBodyguard.GetDistanceFromFormationCenter();

        // Get the distance of our movement for the frame and the original position
        float distance = _loboBodyguard.MoveSpeedInFormation * deltaTime;

        // Calculate the new position and set it
        var newPos = Vector2.MoveTowards(myPos, targetPos, distance);

        // Calculate the distance change so that we can change the animation if not not already walking
        float dist = (newPos - myPos).magnitude;

        _rigidbody2D.MovePosition(newPos);

        // Skipped when deltaTime is 0, for example while paused, to avoid dividing by zero. The
        // current clip then keeps playing. Walking means at least 0.1 units per second.
        if (deltaTime > 0)
        {
            _animator.Play(dist / deltaTime >= 0.1f ? "LoboBodyguard_WalkW" : "LoboBodyguard_Idle");
        }
    }

    public void Exit() { }

    public void OnAnimationFinished() { }
    #endregion
}
