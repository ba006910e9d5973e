/*
 * Drives a boss's attack state: on entry it stops running and starts the attack animation, after a
 * one-second delay the first time and at once after that. While active it applies stopping
 * friction, and when the animation ends it picks the next state in priority order: a queued state,
 * a jump-back axe throw, a player kick, else the jump-back holy-water state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalveDex.StateMachine;

public class VampireHunterAttackState : IBossState
{
    VampireHunterBoss _vampireHunterBoss;
    bool _firstEnteredState = true;

    public VampireHunterAttackState(VampireHunterBoss vampireHunterBoss)
    {
        _vampireHunterBoss = vampireHunterBoss;
    }

    // State Implementation
    public void Enter()
    {
        _vampireHunterBoss.DisableRunning();

        // The delay runs as a coroutine on the boss, since this state is not a MonoBehaviour.
        if (_firstEnteredState) { _vampireHunterBoss.StartCoroutine(Co_DelayDash()); }
        else { Dash(); }
    }

    public void Execute()
    {
        _vampireHunterBoss.ApplyStoppingFriction();
    }

    public void Exit()
    {
        _vampireHunterBoss.ResumeRunning();
    }

    public void OnAnimationFinished()
    {      
        if (_vampireHunterBoss.HasQueuedUpState) 
        { 
            _vampireHunterBoss.SwitchToNextQueuedState(); 
        }
        else if (_vampireHunterBoss.EnterJumpBackThrowAxeNext) 
        { 
            // Passes the jump-back holy-water state as the state that follows the jump back or
            // kick.
            _vampireHunterBoss.SwitchToJumpBackAxeState(VampireHunterBoss.State.JumpBackHolyWater); 
        }
        else if (_vampireHunterBoss.EnterPlayerKickStateNext) 
        {
            _vampireHunterBoss.SwitchToKickPlayerState(VampireHunterBoss.State.JumpBackHolyWater); 
        }
        else 
        { 
            _vampireHunterBoss.SwitchToJumpBackHolyWaterState(); 
        }
    }

    IEnumerator Co_DelayDash()
    {
        yield return new WaitForSeconds(1f);

        Dash();
        // The first-entry flag clears only after the delayed dash, so re-entering before that
        // delay ends still waits again.
        _firstEnteredState = false;
    }

    void Dash()
    {
        _vampireHunterBoss.Animator.SetTrigger("VampireHunterAttack");
    }
}
