/*
 * Boss state that stops the boss in place, turns off its hurt reaction and fires the
 * become-familiar animation trigger. When the animation reports it has finished, control passes to
 * the dash punch state.
 */
using CalveDex.StateMachine;
using UnityEngine;

public class TeddyLoboBecomeFamiliarState : IBossState
{
    private static readonly int ANIMATOR_BECOME_FAMILIAR = Animator.StringToHash("becomeFamiliar");

    private readonly TeddyLoboBoss _teddyLoboBoss;
    private readonly Animator _animator;

    public TeddyLoboBecomeFamiliarState(TeddyLoboBoss teddyLoboBoss)
    {
        _teddyLoboBoss = teddyLoboBoss;
        _animator = _teddyLoboBoss.Animator;
    }

    public void Enter()
    {
        _teddyLoboBoss.IsPathfinding = false;
        _teddyLoboBoss._stoppingDeceleration = Enemy.STOPPING_DECELERATION;
        
        _teddyLoboBoss.ToggleHurtReaction(false);

        _animator.SetTrigger(ANIMATOR_BECOME_FAMILIAR);
    }

    public void Execute()
    {
        // Each frame this bleeds off leftover velocity using the standard stopping deceleration
        // that Enter set.
        _teddyLoboBoss.ApplyStoppingFriction();
    }

    public void Exit() { }

    public void OnAnimationFinished()
    {
        _teddyLoboBoss.SwitchToDashPunchState();
    }
}
