/*
 * Plays the bodyguard's attack animation while it faces the player and its velocity eases toward
 * zero, then returns it to formation when the animation ends.
 */
using UnityEngine;

public class LoboBodyguardAttackState : IBossState
{
    private readonly LoboBodyguard _loboBodyguard;
    private readonly Animator _animator;
    private readonly Rigidbody2D _rigidbody2D;

    public LoboBodyguardAttackState(LoboBodyguard loboBodyguard)
    {
        _loboBodyguard = loboBodyguard;
        _rigidbody2D = loboBodyguard.Rigidbody2D;
        _animator = loboBodyguard.Animator;
    }

    public void Enter()
    {
        _loboBodyguard.FaceTowardsPlayer = true;
        _animator.Play("LoboBodyguard_Attack");
    }

    public void Execute()
    {
        // Lerping by deltaTime removes about that fraction of the speed each frame, roughly 1.7%
        // at 60 frames per second.
        _rigidbody2D.velocity = Vector2.Lerp(_rigidbody2D.velocity, Vector2.zero, Time.deltaTime);
    }

    public void Exit()
    {
    }

    public void OnAnimationFinished()
    {
        _loboBodyguard.ChangeStateToInFormation();
    }
}
