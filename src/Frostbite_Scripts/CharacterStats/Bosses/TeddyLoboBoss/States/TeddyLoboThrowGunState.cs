/*
 * Boss state that holds the boss in place with the hurt reaction off and plays the throw gun
 * trigger. Each frame it faces the player and decelerates, and when the animation finishes it
 * returns to the firing state.
 */
using CalveDex.StateMachine;
using UnityEngine;

public class TeddyLoboThrowGunState : IBossState
{
    private static readonly int ANIMATOR_THROW_GUN = Animator.StringToHash("throwGun");

    private readonly TeddyLoboBoss _teddyLoboBoss;
    private readonly Animator _animator;

    public TeddyLoboThrowGunState(TeddyLoboBoss teddyLoboBoss)
    {
        _teddyLoboBoss = teddyLoboBoss;
        _animator = _teddyLoboBoss.Animator;
    }

    public void Enter()
    {
        _teddyLoboBoss.IsPathfinding = false;
        _teddyLoboBoss._stoppingDeceleration = Enemy.STOPPING_DECELERATION;
        _teddyLoboBoss.ToggleHurtReaction(false);

        _animator.SetTrigger(ANIMATOR_THROW_GUN);
    }

    public void Execute()
    {
        _teddyLoboBoss.UpdateFlipSpriteX_LookAtPlayer();
        _teddyLoboBoss.ApplyStoppingFriction();
    }

    public void OnAnimationFinished()
    {
        // Firing cleared the interruption flag on its last Enter, so this entry starts a fresh
        // round, which is odd-numbered after an even one.
        _teddyLoboBoss.SwitchToFiringState();
    }

    public void Exit() {}
}
