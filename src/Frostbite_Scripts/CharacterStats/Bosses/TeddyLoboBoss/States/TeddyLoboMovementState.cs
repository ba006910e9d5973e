/*
 * Boss state that chases the player with pathfinding for MoveStateDuration seconds, tracked as a
 * progress value from 0 to 1 that grows by deltaTime divided by the duration. For example, a
 * duration of 4 adds about 0.25 per second and switches to retreat after 4 seconds. While chasing,
 * the rigidbody mass becomes MovableMass. Enter saves the prior mass in DefaultMass, and Exit
 * restores it.
 */
using Pathfinding;
using CalveDex.StateMachine;
using UnityEngine;

public class TeddyLoboMovementState : IBossState
{
    private readonly TeddyLoboBoss _teddyLoboBoss;
    private readonly AIDestinationSetter _destinationSetter;
    private readonly Animator _animator;

    private float _percentage;
    private float _percentageIncrement;

    public TeddyLoboMovementState(TeddyLoboBoss teddyLoboBoss)
    {
        _teddyLoboBoss = teddyLoboBoss;
        _destinationSetter = _teddyLoboBoss.DestinationSetter;
        _animator = _teddyLoboBoss.Animator;
    }

    public void Enter()
    {
        _percentage = 0f;
        _percentageIncrement = 1f / _teddyLoboBoss.MoveStateDuration;

        _destinationSetter.target = _teddyLoboBoss.PlayerRef.transform;
        _teddyLoboBoss.IsPathfinding = true;
        _teddyLoboBoss.AIPath.maxSpeed = _teddyLoboBoss.finalSpeed;
        _teddyLoboBoss._stoppingDeceleration = Enemy.STOPPING_DECELERATION;

        // Clearing the flag makes the next firing Enter start a fresh round rather than resume an
        // old one.
        _teddyLoboBoss.WasLastStateInterrupted = false;

        _teddyLoboBoss.DefaultMass = _teddyLoboBoss.Rigidbody2D.mass;
        _teddyLoboBoss.Rigidbody2D.mass = _teddyLoboBoss.MovableMass;

        _teddyLoboBoss.ToggleHurtReaction(true);
    }

    public void Execute()
    {
        _percentage += _percentageIncrement * Time.deltaTime;

        if (_percentage >= 1)
        {
            _teddyLoboBoss.SwitchToRetreatState(true);
        }
        else
        {
            _teddyLoboBoss.UpdateIsRunning();
            _teddyLoboBoss.UpdateFlipSpriteX_LookAtPlayer();
        }
    }

    public void OnAnimationFinished() { }

    public void Exit() 
    {
        _teddyLoboBoss.Rigidbody2D.mass = _teddyLoboBoss.DefaultMass;
    }
}
