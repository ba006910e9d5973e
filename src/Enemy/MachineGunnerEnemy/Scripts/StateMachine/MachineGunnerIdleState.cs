/*
 * Idle state: it brakes the enemy for StopDuration with pathfinding off and, if configured, the
 * rigidbody fully frozen. It then moves on to retreat if the enemy has one, to movement if it may
 * move, and otherwise straight to an attack.
 */
using UnityEngine;

using CalveDex.StateMachine;

public class MachineGunnerIdleState : IState
{
    private readonly MachineGunnerEnemy _machineGunnerEnemy;
    private float _currentTime = 0;

    #region Constructor

    public MachineGunnerIdleState(MachineGunnerEnemy machineGunnerEnemy)
    {
        _machineGunnerEnemy = machineGunnerEnemy;
    }

    #endregion

    public void Enter()
    {
        _currentTime = 0f;
        // StopDuration is used both for this call and for the exit timer in Execute.
        _machineGunnerEnemy.StopRunning(_machineGunnerEnemy.StopDuration);
        _machineGunnerEnemy.IsRunning = false;
        _machineGunnerEnemy.IsPathfinding = false;
        if (_machineGunnerEnemy.FreezeRigidbodyOnIdle)
        {
            _machineGunnerEnemy.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeAll;
        }

    }

    public void Execute()
    {
        // Friction is applied every frame of the pause.
        _machineGunnerEnemy.ApplyStoppingFriction();
        _currentTime += Time.deltaTime;

        if (_currentTime >= _machineGunnerEnemy.StopDuration)
        {
            if(_machineGunnerEnemy.HasRetreatState)
            {
                _machineGunnerEnemy.SetToRetreatState();
            } 
            else if( _machineGunnerEnemy.IsCanMove)
            {
                _machineGunnerEnemy.SetToMovementState();
            } 
            else
            {
                // An enemy with no retreat state that cannot move goes straight from one attack to
                // the next, with a StopDuration pause between them.
                _machineGunnerEnemy.Attack();
            }
        }
    }

    public void Exit()
    {
        _machineGunnerEnemy.IsPathfinding = true;
        // Constraints are restored only when Enter froze them, which leaves rotation frozen.
        if (_machineGunnerEnemy.FreezeRigidbodyOnIdle)
        {
            _machineGunnerEnemy.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
        }
    }
}
