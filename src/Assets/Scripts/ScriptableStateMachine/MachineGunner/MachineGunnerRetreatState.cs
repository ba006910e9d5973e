/*
 * Implements the machine gunner's retreat state. Enter sets the enemy's pathfinding, running and
 * retreating flags and aims it at a point mirrored away from the player. Execute counts time, and
 * after RetreatDuration it either returns the enemy to movement or attacks, depending on
 * IsCanMove. Exit clears IsRetreating.
 */
using UnityEngine;

public class MachineGunnerRetreatState : CalveDex.StateMachine.IState
{
    private readonly MachineGunnerEnemy _machineGunnerEnemy;

    private float _currentTime;
    
    public MachineGunnerRetreatState(MachineGunnerEnemy machineGunnerEnemy) => _machineGunnerEnemy = machineGunnerEnemy;
    
    public void Enter()
    {
        // Reset on each entry, so every retreat lasts a full RetreatDuration.
        _currentTime = 0;
        
        _machineGunnerEnemy.IsPathfinding = true;
        _machineGunnerEnemy.IsRunning = true;
        _machineGunnerEnemy.IsRetreating = true;
        
        var machineGunnerPosition = _machineGunnerEnemy.transform.position;
        var offsetDirection = machineGunnerPosition - _machineGunnerEnemy.PlayerRef.GetPlayerPosition();
        // Mirrors the player across the enemy: enemy at (1,1) and player at (0,0) give (2,2).
        var finalDestination = machineGunnerPosition + offsetDirection;
        
        _machineGunnerEnemy.TargetTransform.position = finalDestination;
        _machineGunnerEnemy.DestinationSetter.target = _machineGunnerEnemy.TargetTransform;
    }

    public void Execute()
    {
        _currentTime += Time.deltaTime;

        // Once the duration has elapsed, every Execute call makes this choice again until the
        // enemy leaves this state.
        if (_currentTime >= _machineGunnerEnemy.RetreatDuration)
        {
            if (_machineGunnerEnemy.IsCanMove)
                _machineGunnerEnemy.SetToMovementState();
            else
                _machineGunnerEnemy.Attack();
        }
    }

    public void Exit()
    {
        _machineGunnerEnemy.IsRetreating = false;
    }
}
