using CalveDex.Managers;
using CalveDex.StateMachine;
using UnityEngine;

/// <summary>
/// State where she stops and laughs. While laughing she cannot be moved and plays no hurt reaction.
/// The laugh buffer timer restarts once the state is left.
/// </summary>
public class EllaLoboLaughState : IBossState
{
    readonly EllaLoboBoss _ellaLoboBoss;
    readonly Rigidbody2D _rigidbody2D;
    readonly Animator _animator;

    public EllaLoboLaughState(EllaLoboBoss ellaLoboBoss)
    {
        _ellaLoboBoss = ellaLoboBoss;
        _rigidbody2D = _ellaLoboBoss.Rigidbody2D;
        _animator = _ellaLoboBoss.Animator;
    }
    
    /// <summary>
    /// Clearing both run-away flags lets each new set of bodyguards trigger both retreats again.
    /// </summary>
    public void Enter()
    {
        _ellaLoboBoss.IsPathfinding = false;
        _ellaLoboBoss.IsRunAwayForThisSetOfBodyguards1 = false;
        _ellaLoboBoss.IsRunAwayForThisSetOfBodyguards2 = false;
        _ellaLoboBoss.UpdateIsRunning(false);
        _ellaLoboBoss.ToggleHurtReaction(false);
        _rigidbody2D.constraints = RigidbodyConstraints2D.FreezeAll; // Set rigidbodyConstraint to FreezeAll
        _animator.SetTrigger("laugh");
    }

    public void Execute()
    {
    }

    /// <summary>
    /// The buffer restarts when the laugh ends, so the next laugh waits LaughStateBufferTime from
    /// this moment.
    /// </summary>
    public void Exit()
    {
        _rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
        _ellaLoboBoss.RestartLaughBufferTimer();
    }
    
    public void OnAnimationFinished()
    {
    }
}
