/*
 * Attack state: it stops the enemy in place, faces it toward the player and plays the attack
 * animation. After AttackDuration it hands over to idle. Exit undoes the freeze, re-enables
 * pathfinding and clears the firing flags.
 */
using CalveDex.Managers;
using CalveDex.StateMachine;
using UnityEngine;

public class MachineGunnerAttackState : IState
{
    private readonly MachineGunnerEnemy _machineGunnerEnemy;
    private float _currentTime = 0;

    

    #region Constructor

    public MachineGunnerAttackState(MachineGunnerEnemy machineGunnerEnemy)
    {
        _machineGunnerEnemy = machineGunnerEnemy;
    }

    #endregion

    public void Enter()
    {
        _currentTime = 0f;
        // Setting IsAttacking is what lets FireGun start a burst while this state is active.
        _machineGunnerEnemy.IsAttacking = true;
        _machineGunnerEnemy.IsRunning = false;
        _machineGunnerEnemy.Animator.SetTrigger("attack");
        _machineGunnerEnemy.IsPathfinding = false;
        _machineGunnerEnemy.IsRetreating = false;
        // Freezing every axis holds the enemy still for the whole attack.
        _machineGunnerEnemy.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeAll;
        
        // This uses the same rule as Update, where a player further right flips the sprite.
        _machineGunnerEnemy.SpriteRenderer.flipX = _machineGunnerEnemy.PlayerRef.transform.position.x > _machineGunnerEnemy.transform.position.x;
    }
    
    public void Execute()
    {
        _currentTime += Time.deltaTime;
        if (_currentTime >= _machineGunnerEnemy.AttackDuration)
        {
            _machineGunnerEnemy.SetToIdleState();
        }
    }

    public void Exit()
    {
        _machineGunnerEnemy.IsAttacking = false;
        _machineGunnerEnemy.IsFiring = false;
        _machineGunnerEnemy.IsPathfinding = true;
        _machineGunnerEnemy.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
    }
}
