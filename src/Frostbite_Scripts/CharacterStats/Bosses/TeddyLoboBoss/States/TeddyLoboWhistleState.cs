/*
 * Boss state that stops the boss, turns off its hurt reaction, turns it once to face the player
 * and plays the whistle trigger. It decelerates each frame and, when the animation finishes,
 * returns to whichever state came before it.
 */
using CalveDex.StateMachine;
using UnityEngine;

public class TeddyLoboWhistleState : IBossState
{
    private static readonly int ANIMATOR_WHISTLE = Animator.StringToHash("whistle");

    private readonly TeddyLoboBoss _teddyLoboBoss;
    private readonly Animator _animator;

    public TeddyLoboWhistleState(TeddyLoboBoss teddyLoboBoss)
    {
        _teddyLoboBoss = teddyLoboBoss;
        _animator = _teddyLoboBoss.Animator;
    }

    public void Enter()
    {
        _teddyLoboBoss.IsPathfinding = false;
        _teddyLoboBoss._stoppingDeceleration = Enemy.STOPPING_DECELERATION;
        _teddyLoboBoss.ToggleHurtReaction(false);

        // Facing is set only here on Enter; Execute does not update it.
        _teddyLoboBoss.UpdateFlipSpriteX_LookAtPlayer();

        _animator.SetTrigger(ANIMATOR_WHISTLE);
    }

    public void Execute()
    {
        _teddyLoboBoss.ApplyStoppingFriction();
    }

    public void OnAnimationFinished()
    {
        _teddyLoboBoss.SwitchToPreviousState();
    }

    public void Exit() {}
}
