/*
 * Jump-back state shared by the holy water and axe throws. The boss sets the throw trigger before
 * switching here, and entry then stops the running animation and fires the jump-back trigger. Each
 * update applies stopping friction. On exit the boss's deceleration is reset and the pending axe
 * throw flag is lowered, so one damage threshold yields a single jump-back axe throw.
 */
using CalveDex.StateMachine;

public class VampireHunterJumpBackState : IBossState
{
    private VampireHunterBoss _vampireHunterBoss;

    public VampireHunterJumpBackState(VampireHunterBoss vampireHunterBoss)
    {
        _vampireHunterBoss = vampireHunterBoss;
    }

    public void Enter()
    {
        _vampireHunterBoss.DisableRunning();
        _vampireHunterBoss.Animator.SetTrigger("VampireHunterJumpBack");
    }

    public void Execute()
    {
        _vampireHunterBoss.ApplyStoppingFriction();
    }

    public void Exit()
    {
        _vampireHunterBoss.ResetStoppingDecelerationToDefault();

        // The flag is lowered here rather than in OnAnimationFinished, so the animation-finished
        // check below can still see it while choosing the next state.
        if (_vampireHunterBoss.EnterJumpBackThrowAxeNext)
        {
            _vampireHunterBoss.EnterJumpBackThrowAxeNext = false;
        }
    }

    /// <summary>
    /// This picks the follow-up in the same order as the potion state. Unlike that state, the axe
    /// and kick branches queue AxeBoomerang, and with nothing pending the boss moves on to the axe
    /// boomerang state.
    /// </summary>
    public void OnAnimationFinished()
    {
        if (_vampireHunterBoss.HasQueuedUpState)
        {
            _vampireHunterBoss.SwitchToNextQueuedState();
        }
        else if (_vampireHunterBoss.EnterJumpBackThrowAxeNext)
        {
            _vampireHunterBoss.SwitchToJumpBackAxeState(VampireHunterBoss.State.AxeBoomerang);
        }
        else if (_vampireHunterBoss.EnterPlayerKickStateNext)
        {
            _vampireHunterBoss.SwitchToKickPlayerState(VampireHunterBoss.State.AxeBoomerang);
        }
        else
        {
            _vampireHunterBoss.SwitchToAxeBoomerangeState();
        }
    }
}
