/*
 * Attack state for the cannonner: Enter stops running, pathfinding and retreat, fires the attack
 * animation and freezes the body in place. Exit restores rotation-only freezing and resumes
 * pathfinding.
 */
using CalveDex.StateMachine;
using UnityEngine;

public class CannonnerAttackState : IState
{
    CannonnerEnemy cannoner;

    public CannonnerAttackState(CannonnerEnemy enemy)
    {
        cannoner = enemy;
    }

    public void Enter()
    {
        cannoner.isAttacking = true;
        cannoner.Animator.SetTrigger("attack");
        cannoner.isRunning = false;
        cannoner.IsPathfinding = false;
        cannoner.isRetreating = false;
        cannoner.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeAll;
    }

    public void Execute()
    {

    }

    public void Exit()
    {
        cannoner.isAttacking = false;
        cannoner.IsPathfinding = true;
        cannoner.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
    }
}
