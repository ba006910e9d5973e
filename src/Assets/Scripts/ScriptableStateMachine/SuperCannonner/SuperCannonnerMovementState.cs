/*
 * Enter sets running and pathfinding and targets the player; Exit clears isRunning.
 */
using UnityEngine;

public class SuperCannonnerMovementState : CalveDex.StateMachine.IState
{
    SuperCannonnerEnemy cannonner;

    public SuperCannonnerMovementState(SuperCannonnerEnemy enemy) => cannonner = enemy;
    public void Enter()
    {
        cannonner.isRunning = true;
        cannonner.IsPathfinding = true;
        cannonner.DestinationSetter.target = cannonner.PlayerRef.transform;
    }

    public void Execute()
    {
        
    }

    public void Exit()
    {
        cannonner.isRunning = false;
    }
}
