/*
 * Movement state for the machine gunner enemy. On entry it marks the enemy as running, points the
 * destination setter at the player or at the spawn position, and turns on pathfinding. Each
 * Execute may hand control to idle once the target is close, and Exit clears the running flag.
 */
using UnityEngine;

using CalveDex.StateMachine;

public class MachineGunnerMovementState : IState
{
    private readonly MachineGunnerEnemy _machineGunnerEnemy;

    #region Constructor

    public MachineGunnerMovementState(MachineGunnerEnemy machineGunnerEnemy)
    {
        _machineGunnerEnemy = machineGunnerEnemy;
    }

    #endregion

    public void Enter()
    {
        _machineGunnerEnemy.IsRunning = true;

        SetTargetDestinationTransform();
        EnablePathing();
    }

    private void SetTargetDestinationTransform()
    {
        // If the destination type is neither value, the setter keeps its previous target.
        if(_machineGunnerEnemy.TargetDestinationType == MachineGunnerEnemy.DestinationType.Player)
        {
            _machineGunnerEnemy.DestinationSetter.target = _machineGunnerEnemy.PlayerRef.transform;
        } 
        else if(_machineGunnerEnemy.TargetDestinationType == MachineGunnerEnemy.DestinationType.SpawnPoint)
        {
            // Moves the enemy's own TargetTransform to the spawn point, because the setter follows
            // a Transform rather than a position.
            _machineGunnerEnemy.TargetTransform.position = _machineGunnerEnemy.SpawnPosition;
            _machineGunnerEnemy.DestinationSetter.target = _machineGunnerEnemy.TargetTransform;
        }
    }

    private void EnablePathing()
    {
        _machineGunnerEnemy.IsPathfinding = true;
    }

    public void Execute()
    {
        if(ShouldSwitchToIdleState())
        {
            _machineGunnerEnemy.SetToIdleState();
        }
    }

    private bool ShouldSwitchToIdleState()
    {
        // The less-than is strict, so with a threshold of 2 a distance of exactly 2 keeps the
        // enemy moving.
        if(_machineGunnerEnemy.IsSwitchToIdleAfterReachingDestination && 
            GetDistanceToTargetDestination() < _machineGunnerEnemy.SwitchToIdleAfterReachingDestinationDistance)
        {
            return true;
        }
        return false;
    }

    private float GetDistanceToTargetDestination()
    {
        // Converting to Vector2 drops z, so the distance is measured in the 2D plane only.
        Vector2 myPosition = _machineGunnerEnemy.transform.position;
        Vector2 targetPosition = _machineGunnerEnemy.DestinationSetter.target.position;
        return Vector2.Distance(myPosition, targetPosition);
    }

    public void Exit()
    {
        _machineGunnerEnemy.IsRunning = false;
    }
}
