/*
 * Attack state for the super saboteur. Enter sets the attacking flag, stops running and
 * pathfinding, fires the attack trigger and freezes the rigidbody's position. Exit clears the
 * flag, resumes running and pathfinding, and leaves only rotation frozen.
 */
using CalveDex.StateMachine;
using UnityEngine;

public class SuperSaboteurAttackState : IState
{
    private readonly SuperSaboteur superSaboteur;

    public SuperSaboteurAttackState(SuperSaboteur machineGunnerEnemy)
    {
        superSaboteur = machineGunnerEnemy;
    }

    public void Enter()
    {
        superSaboteur.isAttacking = true;
        superSaboteur.isRunning = false;
        superSaboteur.Animator.SetTrigger("attack");
        superSaboteur.IsPathfinding = false;

        superSaboteur.DisableRunning();

        // Freezing X and Y keeps the enemy in place while the attack plays; Exit must restore
        // rotation-only constraints.
        superSaboteur.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
    }

    public void Execute()
    {

    }

    public void Exit()
    {
        superSaboteur.isAttacking = false;
        superSaboteur.ResumeRunning();
        superSaboteur.IsPathfinding = true;

        superSaboteur.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
    }
}
