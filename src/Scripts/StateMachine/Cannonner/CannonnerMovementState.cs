/*
 * Chase state: Enter turns running and pathfinding on and targets the player; Exit only clears the
 * running flag, leaving pathfinding to the next state.
 */
using UnityEngine;
using CalveDex.StateMachine;

public class CannonnerMovementState : IState
{
    CannonnerEnemy cannonner;

    public CannonnerMovementState(CannonnerEnemy enemy)
    {
        cannonner = enemy;
    }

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
