/*
 * Knife-throw state: Enter calls the boss's Attack and suppresses hurt reactions, Execute keeps
 * the sprite facing the player each frame, and the animation's end requests the delayed return to
 * the movement state.
 */
using UnityEngine;

public class ApacheJoeKnivesThrowState : IBossState
{
    private ApacheJoeBoss _apacheJoeBoss;
    private bool _isUsingPathfinding = false;
    public ApacheJoeKnivesThrowState(ApacheJoeBoss apacheJoeBoss) { 
        _apacheJoeBoss = apacheJoeBoss;
    }

    public void Enter()
    {
        _apacheJoeBoss.Attack();
        _apacheJoeBoss.SetIsRunning(true);
        _apacheJoeBoss.ToggleHurtReaction(false);
        // The pathfinding flag is sampled once at entry; Execute applies stopping friction only if
        // it was on.
        _isUsingPathfinding = _apacheJoeBoss.IsPathfinding;
        Debug.Log("Apache Current State: ThrowKnives State");
    }

    public void Execute()
    {
        var currentPlayerPos = _apacheJoeBoss.GetPlayer().GetPlayerPosition();
        _apacheJoeBoss.FlipSpriteX(currentPlayerPos.x >= _apacheJoeBoss.transform.position.x); //Flip Sprite

        if (_isUsingPathfinding)
        {
            _apacheJoeBoss.ApplyStoppingFriction();
        }
    }

    public void Exit()
    {
        _apacheJoeBoss.ToggleHurtReaction(true);
    }

    public void OnAnimationFinished()
    {
        _apacheJoeBoss.DelaySwitchToMovementState();
    }
}
