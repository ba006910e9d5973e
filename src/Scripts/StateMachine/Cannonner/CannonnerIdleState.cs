/*
 * Pause after an attack: Enter stops the cannonner and freezes its body, and Execute counts time
 * and switches to retreat once stopDuration has passed. Exit restores running, pathfinding and
 * rotation-only freezing.
 */
using UnityEngine;
using CalveDex.StateMachine;

public class CannonnerIdleState : IState
{
    float currentTime;

    CannonnerEnemy cannonner;

    public CannonnerIdleState(CannonnerEnemy enemy)
    {
        cannonner = enemy;
    }

    public void Enter()
    {
        // Reset on each entry so that every pause lasts the full stopDuration.
        currentTime = 0;

        cannonner.StopRunning(1f);
        cannonner.isRunning = false;
        cannonner.IsPathfinding = false;
        cannonner.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeAll;
    }

    public void Execute()
    {
        currentTime += Time.deltaTime;

        if (currentTime >= cannonner.stopDuration)
        {
            cannonner.SetRetreatState();
        }
    }

    public void Exit()
    {
        cannonner.isRunning = true;
        cannonner.IsPathfinding = true;
        cannonner.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
    }
}
