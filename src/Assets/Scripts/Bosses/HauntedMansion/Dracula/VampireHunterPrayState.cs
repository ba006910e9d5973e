/*
 * Makes the vampire hunter stand still and pray. Enter freezes the rigidbody, shows the
 * invulnerability indicator and starts a coroutine. The coroutine waits the prayer duration,
 * applies the buff and fires the pray-end trigger. When that animation finishes, the boss moves on
 * to its next attack. Exit puts the constraints back to rotation-only and hides the indicator.
 */
using System.Collections;
using CalveDex.StateMachine;
using UnityEngine;

public class VampireHunterPrayState : IBossState
{
    private VampireHunterBoss _vampireHunterBoss;

    private int _enteredStateCount;
    
    public VampireHunterPrayState(VampireHunterBoss vampireHunterBoss)
    {
        _vampireHunterBoss = vampireHunterBoss;
    }

    public void Enter()
    {
        _vampireHunterBoss.ToggleInvunerabilityIndicator(true);
        _vampireHunterBoss.Rigidbody2D.constraints =
            RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY |
            RigidbodyConstraints2D.FreezeRotation;
        _vampireHunterBoss.StartCoroutine(Co_Pray());
    }

    public void Execute()
    {
    }

    public void Exit()
    {
        _vampireHunterBoss.ToggleInvunerabilityIndicator(false);
        _vampireHunterBoss.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
    }

    public void OnAnimationFinished()
    {
        // The flags are checked in order. A pending jump-back axe throw wins over a pending kick,
        // and the plain attack state runs only when neither flag is set.
        if (_vampireHunterBoss.EnterJumpBackThrowAxeNext)
        {
            _vampireHunterBoss.SwitchToJumpBackAxeState(VampireHunterBoss.State.Attack);
            return;
        }
        
        if (_vampireHunterBoss.EnterPlayerKickStateNext)
        {
            _vampireHunterBoss.SwitchToKickPlayerState(VampireHunterBoss.State.Attack);
            return;
        }
        
        _vampireHunterBoss.SwitchToAttackState();
    }

    private IEnumerator Co_Pray()
    {
        // The invincibility counter goes up before the wait, so it covers the whole prayer, not
        // just the buff moment.
        _vampireHunterBoss.IncrementInvincibilityCounter(1);
        yield return new WaitForSeconds(_vampireHunterBoss.PrayerDuration);
        _vampireHunterBoss.ApplyPrayerBuff();
        _vampireHunterBoss.Animator.SetTrigger("VampireHunterPrayEnd");
    }
}
