/*
 * Movement state for the super saboteur: Enter turns on running and pathfinding toward the
 * player's transform, and Exit clears the running flag. Execute does nothing.
 */
using CalveDex.StateMachine;

public class SuperSaboteurMovementState : IState
{
    private readonly SuperSaboteur superSaboteur;

    public SuperSaboteurMovementState(SuperSaboteur enemy)
    {
        superSaboteur = enemy;
    }

    public void Enter()
    {
        superSaboteur.isRunning = true;
        superSaboteur.IsPathfinding = true;
        superSaboteur.DestinationSetter.target = superSaboteur.PlayerRef.transform;
    }

    public void Execute()
    {
    }

    public void Exit()
    {
        superSaboteur.isRunning = false;
    }
}
