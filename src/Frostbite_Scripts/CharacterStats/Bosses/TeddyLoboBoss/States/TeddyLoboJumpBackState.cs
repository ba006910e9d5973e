/*
 * Boss state for a jump-back. Enter stops pathfinding, shows the invulnerability indicator, counts
 * the jump-back and raises the invincibility counter by one. Exit hides the indicator, restores
 * pathfinding and lowers the counter by one, so each entry is paired with exactly one decrement.
 * When the animation ends, the boss returns to the state it was in before the jump.
 */
using CalveDex.StateMachine;
using UnityEngine;

public class TeddyLoboJumpBackState : IBossState
{
    private static readonly int ANIMATOR_JUMP_BACK = Animator.StringToHash("jumpBack");

    private readonly TeddyLoboBoss _teddyLoboBoss;
    private readonly Animator _animator;

    public TeddyLoboJumpBackState(TeddyLoboBoss teddyLoboBoss)
    {
        _teddyLoboBoss = teddyLoboBoss;
        _animator = _teddyLoboBoss.Animator;
    }

    public void Enter()
    {
        _teddyLoboBoss.ToggleInvunerabilityIndicator(true);

        _teddyLoboBoss.IsPathfinding = false;
        _teddyLoboBoss.JumpBackCounter++;
        _teddyLoboBoss.IncrementInvincibilityCounter(1);

        _animator.SetTrigger(ANIMATOR_JUMP_BACK);
    }

    public void Execute()
    {
        _teddyLoboBoss.ApplyStoppingFriction();
    }

    public void Exit()
    {
        _teddyLoboBoss.ToggleInvunerabilityIndicator(false);

        _teddyLoboBoss.IsPathfinding = true;
        _teddyLoboBoss.DecrementInvincibilityCounter(1);
    }

    public void OnAnimationFinished()
    {
        _teddyLoboBoss.SwitchToPreviousStateAfterJumpBack();
    }
}
