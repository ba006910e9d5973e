/*
 * Death state for the boss. Enter halts the rigidbody and plays the death clip, and when that
 * animation reports finished, the sprite dissolve component is enabled and told to remove its
 * fill. ReturnToDefaultMaterial is a separate public entry that enables the component and calls
 * ReturnToDissolve.
 */
using UnityEngine;
using CalveDex.Weapons;

public class ApacheJoeDeathState : IBossState
{
    private readonly ApacheJoeBoss _apacheJoeBoss;
    private readonly Rigidbody2D _rigidbody2D;
    private readonly SpritesDissolve _spritesDissolve;
    private readonly Animator _animator;

    public ApacheJoeDeathState(ApacheJoeBoss apacheJoeBoss)
    {
        _apacheJoeBoss = apacheJoeBoss;
        _rigidbody2D = _apacheJoeBoss.Rigidbody2D;
        _spritesDissolve = apacheJoeBoss.SpritesDissolve;
        _animator = _apacheJoeBoss.Animator;
    }

    public void Enter()
    {
        _rigidbody2D.velocity = Vector2.zero;
        _animator.Play("ApacheJoe_Death");
    }

    public void Execute()
    {
    }

    public void Exit()
    {
    }

    public void OnAnimationFinished()
    {
        _spritesDissolve.enabled = true;
        _spritesDissolve.RemoveFill();
    }

    public void ReturnToDefaultMaterial()
    {
        _spritesDissolve.enabled = true;
        _spritesDissolve.ReturnToDissolve();
    }
}
