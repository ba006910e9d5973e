/*
 * Drives a boss's axe-boomerang state: each entry counts up and starts a timed coroutine on the
 * boss that plays the throw, recalls the axes and then picks the next state. Every
 * AttackToAxeBoomerangCycleCount entries the follow-up becomes the drink-potion state instead of
 * the attack or axe-boomerang state. Hurt reactions turn on when the animation finishes and off
 * when the state exits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalveDex.StateMachine;

public class VampireHunterAxeBoomerangState : IBossState
{
    VampireHunterBoss _vampireHunterBoss;
    int _enteredStateCount;

    public VampireHunterAxeBoomerangState(VampireHunterBoss vampireHunterBoss)
    {
        _vampireHunterBoss = vampireHunterBoss;
    }

    // State Implementation
    public void Enter()
    {
        _enteredStateCount++;
        _vampireHunterBoss.StartCoroutine(Co_ThrowAxeBoomerangs());
    }

    public void Execute()
    {
        _vampireHunterBoss.ApplyStoppingFriction();
    }

    public void Exit()
    {
        _vampireHunterBoss.ToggleHurtReaction(false);
    }

    public void OnAnimationFinished()
    {
        _vampireHunterBoss.ToggleHurtReaction(true);
    }

    // Behaviors
    IEnumerator Co_ThrowAxeBoomerangs()
    {
        // Timeline: trigger the animation, wait 2.5 seconds, recall the axes, wait 1.5 seconds,
        // then switch, about 4 seconds in all.
        WaitForSeconds waitABit = new WaitForSeconds(2.5f);

        _vampireHunterBoss.Animator.SetTrigger("VampireHunterAxeBoomerang");
        yield return waitABit;
        
        _vampireHunterBoss.RecallAxes();
        yield return new WaitForSeconds(1.5f);
        
        // Evaluated before the branch, so the counter resets on the cycle's last entry even when a
        // queued state is taken.
        bool shouldSwitchToDrinkPotion = CanSwitchToDrinkPotionState();
        if (_vampireHunterBoss.HasQueuedUpState) 
        { 
            _vampireHunterBoss.SwitchToNextQueuedState(); 
        }
        else if (_vampireHunterBoss.EnterJumpBackThrowAxeNext) 
        {
            // The follow-up after the jump back or kick is drink potion on the cycle's last entry,
            // otherwise axe boomerang again.
            _vampireHunterBoss.SwitchToJumpBackAxeState(shouldSwitchToDrinkPotion ? VampireHunterBoss.State.DrinkPotion : VampireHunterBoss.State.AxeBoomerang); 
        }
        else if (_vampireHunterBoss.EnterPlayerKickStateNext) 
        {
            _vampireHunterBoss.SwitchToKickPlayerState(shouldSwitchToDrinkPotion ? VampireHunterBoss.State.DrinkPotion : VampireHunterBoss.State.AxeBoomerang);
        }
        else
        {
            if (shouldSwitchToDrinkPotion) { _vampireHunterBoss.SwitchToDrinkPotionState(); }
            else { _vampireHunterBoss.SwitchToAttackState(); }
        }
    }

    bool CanSwitchToDrinkPotionState()
    {
        // Example with a cycle count of 3: entries 1 and 2 return false, entry 3 returns true and
        // resets the count to 0.
        if (_enteredStateCount < _vampireHunterBoss.AttackToAxeBoomerangCycleCount) { return false; }

        _enteredStateCount = 0;
        return true;
    }
}
