/*
 * Enter enables pathfinding and calls SetRetreat; Exit clears isRetreating so the next retreat
 * computes a fresh destination.
 */
using UnityEngine;

public class SuperCannonnerRetreatState : CalveDex.StateMachine.IState
{
    SuperCannonnerEnemy cannonner;

    public SuperCannonnerRetreatState(SuperCannonnerEnemy enemy) => cannonner = enemy;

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
