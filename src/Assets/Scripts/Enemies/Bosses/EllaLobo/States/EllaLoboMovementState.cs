/*
 * Sends the boss running between corners. On entry pathfinding is switched on at her current
 * speed, along with the running animation and hurt reactions. Each frame she either hands off to
 * the retreat state once the laugh buffer has elapsed, or picks the corner farthest from the
 * player as her new target when she reaches the current one, and faces that target.
 */
using CalveDex.StateMachine;
using Pathfinding;
using UnityEngine;

/// <summary>
/// The state simulates movement, moving Ella Lobo so that it appears that the boss is running away from the player.
/// </summary>
public class EllaLoboMovementState : IBossState
{
    readonly EllaLoboBoss _ellaLoboBoss;
    readonly AIPath _aiPath;


    public EllaLoboMovementState(EllaLoboBoss ellaLoboBoss)
    {
        _ellaLoboBoss = ellaLoboBoss;
        _aiPath = _ellaLoboBoss.AIPath;
    }
    
    public void Enter()
    {
        // Without an AIPath the boss still plays the running animation but pathfinding stays off.
        if (_aiPath != null)
        {
            _aiPath.maxSpeed = _ellaLoboBoss.finalSpeed;
            _ellaLoboBoss.IsPathfinding = true;
        }
        
        _ellaLoboBoss.UpdateIsRunning(true);
        _ellaLoboBoss.ToggleHurtReaction(true);
    }

    public void Execute()
    {
        // The retreat check comes first, so on the frame the buffer elapses no new target is
        // chosen.
        if (_ellaLoboBoss.LaughBufferTimerElapsed())
        {
            _ellaLoboBoss.SwitchToRetreatState();
            return;
        }
        
        UpdateTargetPosition();
        _ellaLoboBoss.UpdateFlipSpriteX_LookAtTargetTransform();
    }

    void UpdateTargetPosition()
    {
        // A new target is chosen only when she arrives at the current one, so she keeps her path
        // until then even if the player moves.
        if (_ellaLoboBoss.IsCloseToTargetPosition())
        {
            _ellaLoboBoss.SetTargetAwayFromPlayer();
        }
    }

    public void Exit()
    {
    }
    
    public void OnAnimationFinished()
    {
    }
}
