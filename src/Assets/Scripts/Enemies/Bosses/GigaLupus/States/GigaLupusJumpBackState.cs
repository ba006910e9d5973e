/*
 * Plays the boss's jump-back animation while stopping friction slows it, and keeps the boss
 * invincible during the jump. Enter stops running and adds one to the invincibility counter. When
 * the animation ends, the counter is lowered if the boss is still invincible, before the switch to
 * the next state. Exit also lowers it if the boss is still invincible, and restores the default
 * stopping deceleration.
 */
using UnityEngine;

public class GigaLupusJumpBackState : IBossState
{
    private GigaLupusBoss _gigaLupusBoss;
    private Animator _animator;

    public GigaLupusJumpBackState(GigaLupusBoss gigaLupusBoss)
    {
        _gigaLupusBoss = gigaLupusBoss;
        _animator = _gigaLupusBoss.Animator;
    }

    public void Enter()
    {
        _gigaLupusBoss.DisableRunning();
        _gigaLupusBoss.IncrementInvincibilityCounter(1);

        _animator.Play("GigaLupus_JumpBack");
    }

    public void Execute()
    {
        _gigaLupusBoss.ApplyStoppingFriction();
    }

    public void Exit()
    {
        if (_gigaLupusBoss.IsInvincible)
        {
            _gigaLupusBoss.DecrementInvincibilityCounter(1);
        }
        _gigaLupusBoss.ResetStoppingDecelerationToDefault();
    }

    public void OnAnimationFinished()
    {
        if (_gigaLupusBoss.IsInvincible)
        {
            _gigaLupusBoss.DecrementInvincibilityCounter(1);
        }
        _gigaLupusBoss.SwitchToNextState();
    }
}
