/*
 * Flying-kick state. Entry starts a coroutine on the boss, which stops the run and waits
 * KickPlayerBuffer seconds. It then lunges at the player, fires the kick start trigger and raises
 * TryingToKickPlayer for KickPlayerDuration seconds, before ending the animation and lowering the
 * flag. While the flag is up, the boss's CheckIfKickedPlayer callback can register a hit. Updates
 * apply stopping friction throughout.
 */
using System.Collections;
using CalveDex.StateMachine;
using UnityEngine;

public class VampireHunterKickPlayerState : IBossState
{
    private VampireHunterBoss _vampireHunterBoss;
    private int _enteredStateCount;

    public VampireHunterKickPlayerState(VampireHunterBoss vampireHunterBoss)
    {
        _vampireHunterBoss = vampireHunterBoss;
    }

    public void Enter()
    {
        // The coroutine runs on the boss MonoBehaviour, because this plain state class cannot host
        // one.
        _vampireHunterBoss.StartCoroutine(Co_FlyingKick());
    }

    public void Execute()
    {
        _vampireHunterBoss.ApplyStoppingFriction();
    }

    public void Exit()
    {
        //Nothing to do here
    }

    /// <summary>
    /// SwitchToKickPlayerState stores its argument as the queued state, so any argument other than
    /// None makes the first branch the one taken. When None is queued, the last branch reaches the
    /// boss's default case, which only logs.
    /// </summary>
    public void OnAnimationFinished()
    {
        if (_vampireHunterBoss.HasQueuedUpState)
        {
            _vampireHunterBoss.SwitchToNextQueuedState();
        }
        else if (_vampireHunterBoss.EnterJumpBackThrowAxeNext)
        {
            _vampireHunterBoss.SwitchToJumpBackAxeState(VampireHunterBoss.State.None);
        }
        else
        {
            _vampireHunterBoss.SwitchToNextQueuedState();
        }
    }

    private IEnumerator Co_FlyingKick()
    {
        _vampireHunterBoss.DisableRunning();

        yield return new WaitForSeconds(_vampireHunterBoss.KickPlayerBuffer);

        // LungeTowardsPlayer scales the raw offset to the player, so a player farther away gives a
        // faster kick.
        _vampireHunterBoss.LungeTowardsPlayer();
        _vampireHunterBoss.Animator.SetTrigger("VampireHunterFlyingKickStart");
        _vampireHunterBoss.TryingToKickPlayer = true;

        yield return new WaitForSeconds(_vampireHunterBoss.KickPlayerDuration);

        _vampireHunterBoss.Animator.SetTrigger("VampireHunterFlyingKickEnd");
        _vampireHunterBoss.TryingToKickPlayer = false;
    }
}
