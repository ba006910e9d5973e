/*
 * Runs the vampire hunter back to the room centre by pointing the pathfinding destination setter
 * at it, then stops and plays the salt-spreading animation. Execute measures the 2D distance every
 * frame and latches _reachedDestination, so the arrival steps run only once. The
 * animation-finished callback then spawns the salt circle and hands over to the prayer state.
 */
using CalveDex.Managers;
using CalveDex.StateMachine;
using UnityEngine;

public class VampireHunterReturnToCenterState : IBossState
{
    private VampireHunterBoss _vampireHunterBoss;
    private Transform _roomCenter;

    private bool _reachedDestination;

    public VampireHunterReturnToCenterState(VampireHunterBoss vampireHunterBoss)
    {
        _vampireHunterBoss = vampireHunterBoss;
        _roomCenter = vampireHunterBoss.RoomCenterTransform;
    }
    
    public void Enter()
    {
        _vampireHunterBoss.TargetTransform = _roomCenter;
        _vampireHunterBoss.DestinationSetter.target = _vampireHunterBoss.TargetTransform;
        _vampireHunterBoss.ResumeRunning();
        _vampireHunterBoss.UpdateIsRunning(true);
        // Cleared on each entry so that a second run through this state checks arrival again
        // instead of staying latched.
        _reachedDestination = false;
        _vampireHunterBoss.ToggleHurtReaction(true);
    }

    public void Execute()
    {
        if (_reachedDestination) return;
        _vampireHunterBoss.UpdateFlipSpriteX_LookAtTargetTransform();
        _vampireHunterBoss._stoppingDeceleration = _vampireHunterBoss.finalSpeed;
        _vampireHunterBoss.ApplyStoppingFriction();

        // Casting to Vector2 drops z, so a difference in depth can't keep the distance above the
        // threshold.
        float distance = ((Vector2)(_roomCenter.position - _vampireHunterBoss.transform.position)).magnitude;
        float reachThreshold = 0.05f;
        
        // Endless mode accepts arrival within 1 unit instead of 0.05. For example, a boss 0.8 away
        // counts as arrived only in endless mode.
        if (LevelManager.Services.EndlessMode)
        {
            reachThreshold = 1f;
        }
        
        if (distance < reachThreshold)
        {
            _vampireHunterBoss.DisableRunning();
            _vampireHunterBoss.UpdateIsRunning(false);
            _vampireHunterBoss.ToggleHurtReaction(false);
            _vampireHunterBoss.Animator.SetTrigger("VampireHunterSpreadingSalt");
            _vampireHunterBoss.ResetStoppingDecelerationToDefault();
            _reachedDestination = true;
        }
    }

    public void Exit()
    {
        _vampireHunterBoss.DisableRunning();
        _vampireHunterBoss.UpdateIsRunning(false);
    }

    public void OnAnimationFinished()
    {
        _vampireHunterBoss.SpawnSaltCircle();
        _vampireHunterBoss.SwitchToPrayState();
    }
}
