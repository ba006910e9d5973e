/*
 * Final state of the Vampire Hunter boss. On entry it zeroes the body's velocity and fires the
 * death animation trigger. When that animation reports it has finished, the state turns on the
 * sprite dissolve component to remove the fill. The constructor caches the boss's rigidbody,
 * dissolve component and animator, so the boss must have them assigned before the state is built.
 */
using CalveDex.StateMachine;
using UnityEngine;
using CalveDex.Weapons;

public class VampireHunterDeathState : IBossState
{
    private readonly VampireHunterBoss _vampireHunterBoss;
    private readonly Rigidbody2D _rigidbody2D;
    private readonly SpritesDissolve _spritesDissolve;
    private readonly Animator _animator;

    public VampireHunterDeathState(VampireHunterBoss vampireHunterBoss)
    {
        _vampireHunterBoss = vampireHunterBoss;
        _rigidbody2D = _vampireHunterBoss.Rigidbody2D;
        _spritesDissolve = _vampireHunterBoss.SpritesDissolve;
        _animator = _vampireHunterBoss.Animator;
    }

    public void Enter()
    {
        _rigidbody2D.velocity = Vector2.zero;
        _animator.SetTrigger("dead");
    }

    public void Execute()
    {
        //Nothing to do here
    }

    public void Exit()
    {
        //Nothing to do here
    }

    public void OnAnimationFinished()
    {
        // The dissolve component is switched on only here, not in Enter, so the sprites stay whole
        // until the death animation ends.
        _spritesDissolve.enabled = true;
        _spritesDissolve.RemoveFill();
    }

    public void ReturnToDefaultMaterial()
    {
        // The dissolve component is switched on first, in case it is still off when this runs.
        _spritesDissolve.enabled = true;
        _spritesDissolve.ReturnToDissolve();
    }
}
