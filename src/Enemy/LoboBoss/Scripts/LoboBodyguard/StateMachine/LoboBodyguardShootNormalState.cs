/*
 * Normal-shot state: it plays the normal shooting animation with facing toward the player turned
 * off, and returns to formation when the animation finishes.
 */
using CalveDex.StateMachine;
using UnityEngine;

public class LoboBodyguardShootNormalState : IBossState
{
    private readonly LoboBodyguard _loboBodyguard;
    private readonly Animator _animator;
    private readonly Rigidbody2D _rigidbody2D;

    #region Constructor

    public LoboBodyguardShootNormalState(LoboBodyguard loboBodyguard)
    {
        _loboBodyguard = loboBodyguard;
        _rigidbody2D = loboBodyguard.Rigidbody2D;
        _animator = loboBodyguard.Animator;
    }
    #endregion

    #region State Methods

    public void Enter()
    {
        // Facing is frozen for the shot, so the bodyguard keeps the direction it had when the shot
        // began.
        _loboBodyguard.FaceTowardsPlayer = false;

        _animator.Play("LoboBodyguard_ShootNormal");
    }

    public void Execute()
    {
    }

    public void Exit() { }

    public void OnAnimationFinished()
    {
        _loboBodyguard.ChangeStateToInFormation();
    }
    #endregion
}
