/*
 * Holds the boss still for CurrentIdleDuration seconds with its hurt reaction enabled, then
 * switches to its next state.
 */
using UnityEngine;

public class GigaLupusIdleState : IBossState
{
    private readonly GigaLupusBoss _gigaLupusBoss;
    private readonly Animator _animator;
    private readonly Rigidbody2D _rigidbody2D;

    private float _timer;

    public GigaLupusIdleState(GigaLupusBoss gigaLupusBoss)
    {
        _gigaLupusBoss = gigaLupusBoss;
        _rigidbody2D = gigaLupusBoss.Rigidbody2D;
        _animator = gigaLupusBoss.Animator;
    }

    public void Enter()
    {
        _gigaLupusBoss.ToggleHurtReaction(true);
        _rigidbody2D.velocity = Vector2.zero;

        _animator.Play("GigaLupus_Idle");

        _timer = 0;
    }

    public void Execute()
    {
        _rigidbody2D.velocity = Vector2.zero;

        _timer += Time.deltaTime;
        // CurrentIdleDuration is read every frame, so a change made while idling takes effect at
        // once. A value of zero or below ends the state on the first Execute.
        if (_timer >= _gigaLupusBoss.CurrentIdleDuration)
        {
            _gigaLupusBoss.SwitchToNextState();
        }
    }

    public void Exit()
    {
    }
    public void OnAnimationFinished()
    {
    }
}
