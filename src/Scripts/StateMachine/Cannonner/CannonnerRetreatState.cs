/*
 * Retreat state: Enter delegates to SetRetreat, and Exit clears isRetreating so the next retreat
 * picks a fresh target.
 */
using UnityEngine;
using CalveDex.StateMachine;

public class CannonnerRetreatState : IState
{
    CannonnerEnemy cannonner;

    public CannonnerRetreatState(CannonnerEnemy enemy)
    {
        cannonner = enemy;
    }

    public void Enter()
    {
        cannonner.IsPathfinding = true;
        cannonner.SetRetreat();
    }

    public void Execute()
    {
        
    }

    public void Exit()
    {
        cannonner.isRetreating = false;
    }
}
