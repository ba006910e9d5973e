/*
 * Boss state with no exit of its own: Enter zeroes the rigidbody velocity and plays the retreat
 * clip directly by name, and none of the other hooks starts a transition.
 */
using CalveDex.StateMachine;
using UnityEngine;

public class TeddyLoboDeathState : IBossState
{
    private readonly Rigidbody2D _rigidbody2D;
    private readonly Animator _animator;

    public TeddyLoboDeathState(TeddyLoboBoss teddyLoboBoss)
    {
        _rigidbody2D = teddyLoboBoss.Rigidbody2D;
        _animator = teddyLoboBoss.Animator;
    }

    public void Enter()
    {
        _rigidbody2D.velocity = Vector2.zero;
        _animator.Play("TeddyLobo_Retreat");
    }

    public void Execute() { }

    public void Exit() { }

    public void OnAnimationFinished() { }

    public void ReturnToDefaultMaterial() { }
}
