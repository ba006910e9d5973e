/*
 * Freezes the cannonner in place and advances attackCounter, cycling it through 1, 2, 3 and back
 * to 0. On its first Execute it leaves at once, to Retreat while the counter is at most 2 and to
 * Movement otherwise. Starting from 0, the sequence is retreat, retreat, movement, then three
 * retreats per movement after that.
 */
using UnityEngine;

public class SuperCannonnerIdleState : CalveDex.StateMachine.IState
{

    float currentTime;

    SuperCannonnerEnemy cannonner;

    public SuperCannonnerIdleState(SuperCannonnerEnemy enemy) => cannonner = enemy;

    public void Enter()
    {
        currentTime = 0f;
        cannonner.StopRunning(1f);
        cannonner.isRunning = false;
        cannonner.IsPathfinding = false;
        
        if (cannonner.attackCounter <= 2)
        {
            cannonner.attackCounter++;
        }
        else
        {
            cannonner.attackCounter = 0;
        }
       
        // Freezes position as well as rotation; Exit and the enemy's Update release the position
        // axes.
        cannonner.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
    }
    
    public void Execute()
    {
        currentTime += Time.deltaTime;

        // Chooses on the first Execute, so currentTime never influences the choice.
        if (cannonner.attackCounter <= 2)
        {
            cannonner.SetRetreatState();
        }
        else
        {
            cannonner.ChangeToMovementState();
        }
    }

    public void Exit()
    {
        cannonner.isRunning = true;
        cannonner.IsPathfinding = true;
        cannonner.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
    }
    
}
