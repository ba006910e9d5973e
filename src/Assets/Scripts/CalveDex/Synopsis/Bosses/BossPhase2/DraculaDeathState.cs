/*
 * Puts the boss into its death sequence. Enter stops movement and fires the "dead" trigger, and
 * the two callbacks each turn the SpritesDissolve component on before calling RemoveFill or
 * ReturnToDissolve on it.
 */
using UnityEngine;
using CalveDex;
using CalveDex.StateMachine;
using CalveDex.Weapons;

public class DraculaDeathState : IBossState {

    private readonly DraculaBoss _draculaBoss;

    private readonly Rigidbody2D _rigidbody2D;
    private readonly SpritesDissolve _spritesDissolve;
    private readonly Animator _animator;

    public DraculaDeathState(DraculaBoss draculaBoss)
    {
        _draculaBoss = draculaBoss;

        // The three components are read once here, so the state keeps using the ones the boss
        // exposed when it was constructed.
        _rigidbody2D = _draculaBoss.Rigidbody2D;
        _spritesDissolve = _draculaBoss.SpritesDissolve;
        _animator = _draculaBoss.Animator;
    }

    public void Enter() {
        _rigidbody2D.velocity = Vector2.zero;
        _animator.SetTrigger("dead");
    }

    public void Execute() { }

    public void Exit() { }

    public void OnAnimationFinished() {
        _spritesDissolve.enabled = true;
        _spritesDissolve.RemoveFill();
    }
    public void ReturnToDefaultMaterial() {
        _spritesDissolve.enabled = true;
        _spritesDissolve.ReturnToDissolve();
    }
}
