using CalveDex.StateMachine;
using UnityEngine;

public class EllaLoboIdleState : IBossState
{
    readonly EllaLoboBoss _ellaLoboBoss;
    readonly Rigidbody2D _rigidbody2D;

    public EllaLoboIdleState(EllaLoboBoss ellaLoboBoss)
    {
        _ellaLoboBoss = ellaLoboBoss;
        _rigidbody2D = _ellaLoboBoss.Rigidbody2D;
    }
    
    /// <summary>
    /// The boss is fully frozen while idle, and Exit releases everything but rotation.
    /// </summary>
    public void Enter()
    {
        _ellaLoboBoss.ToggleHurtReaction(true); // whenever we are idle, Ella Lobo will cry in pain from being shot when she's supposed to be hurt
        _ellaLoboBoss.UpdateIsRunning(false);
        _ellaLoboBoss.IsPathfinding = false; // Pathfind more idle enemies for Rigidbody type changes
        _rigidbody2D.constraints = RigidbodyConstraints2D.FreezeAll; // Set rigidbodyConstraint to FreezeAll
    }

    public void Execute()
    {
        _ellaLoboBoss.UpdateFlipSpriteX_LookAt();
        // The laugh takes priority. The boss starts moving only when no bodyguards remain.
        if (_ellaLoboBoss.LaughBufferTimerElapsed())
        {
            _ellaLoboBoss.SwitchToLaughState();
            return;
        }

        if (!_ellaLoboBoss.HasBodyguards())
        {
            _ellaLoboBoss.SwitchToMovementState();
        }
    }

    public void Exit()
    {
        _rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;     
    }
    
    public void OnAnimationFinished()
    {
    }
}
