/*
 * Potion-drinking state. Entry fires the drink animation trigger, and each update applies the
 * boss's stopping friction. When the animation finishes, the state picks what comes next. A state
 * already queued on the boss wins first. Otherwise a pending jump-back axe throw or a pending kick
 * is taken, and each of these queues Attack to follow it. With nothing pending, the boss goes
 * straight back to attacking.
 */
using CalveDex.StateMachine;

public class VampireHunterDrinkPotionState : IBossState
{
    private VampireHunterBoss _vampireHunterBoss;
    private int _enteredStateCount;

    public VampireHunterDrinkPotionState(VampireHunterBoss vampireHunterBoss)
    {
        _vampireHunterBoss = vampireHunterBoss;
    }

    public void Enter()
    {
        _vampireHunterBoss.Animator.SetTrigger("VampireHunterDrinkPotion");
    }

    public void Execute()
    {
        _vampireHunterBoss.ApplyStoppingFriction();
    }

    public void Exit()
    {
        //Nothing to do here
    }

    public void OnAnimationFinished()
    {
        if (_vampireHunterBoss.HasQueuedUpState)
        {
            _vampireHunterBoss.SwitchToNextQueuedState();
        }
        else if (_vampireHunterBoss.EnterJumpBackThrowAxeNext)
        {
            _vampireHunterBoss.SwitchToJumpBackAxeState(VampireHunterBoss.State.Attack);
        }
        else if (_vampireHunterBoss.EnterPlayerKickStateNext)
        {
            _vampireHunterBoss.SwitchToKickPlayerState(VampireHunterBoss.State.Attack);
        }
        else
        {
            _vampireHunterBoss.SwitchToAttackState();
        }
    }
}
