/*
 * Stops the boss and plays its retreat animation when it dies. All of its other state methods do
 * nothing.
 */
using CalveDex.StateMachine;
using UnityEngine;
using CalveDex.Weapons;

public class ChrisMarcosDeathState : IBossState
{
    private readonly ChrisMarcosBoss _chrisMarcosBoss;
    private readonly Rigidbody2D _rigidbody2D;
    private readonly SpritesDissolve _spritesDissolve;
    private readonly Animator _animator;

    public ChrisMarcosDeathState(ChrisMarcosBoss chrisMarcosBoss)
    {
        _chrisMarcosBoss = chrisMarcosBoss;
        _rigidbody2D = _chrisMarcosBoss.Rigidbody2D;
        _spritesDissolve = _chrisMarcosBoss.SpritesDissolve;
        _animator = _chrisMarcosBoss.Animator;
    }

    public void Enter()
    {
        // Clears any dash or knock velocity left over, so the retreat animation starts from
        // standing still.
        _rigidbody2D.velocity = Vector2.zero;
        _animator.Play("ChrisMarcos_Retreat");
    }

    public void Execute()
    {
    }

    public void Exit()
    {
    }

    public void OnAnimationFinished()
    {
    }

    public void ReturnToDefaultMaterial()
    {
    }
}
