/*
 * Sets isAttacking on entry so FireGun spawns projectiles, triggers the attack animation, stops
 * pathfinding and clears the retreat flag; Exit restores pathfinding and clears isAttacking.
 */
using UnityEngine;

public class SuperCannonnerAttackState : CalveDex.StateMachine.IState
{
    SuperCannonnerEnemy cannoner;
    
    public SuperCannonnerAttackState(SuperCannonnerEnemy enemy) => cannoner = enemy;

    public void Enter()
    {
        cannoner.isAttacking = true;
        cannoner.Animator.SetTrigger("attack");
        cannoner.IsPathfinding = false;
        cannoner.isRetreating = false;
    }
    public void Execute()
    {
    }

    public void Exit()
    {
        cannoner.isAttacking  = false;
        cannoner.IsPathfinding = true;
    }
}
