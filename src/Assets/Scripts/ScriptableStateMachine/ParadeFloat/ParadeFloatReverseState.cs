/*
 * Reverse state for ParadeFloatBoss that only holds the boss reference; Enter, Execute and Exit do
 * nothing.
 */
using UnityEngine;

public class ParadeFloatReverseState : CalveDex.StateMachine.IState
{
    private ParadeFloatBoss _paradeFloatBoss;
    
    public ParadeFloatReverseState(ParadeFloatBoss paradeFloatBoss) => _paradeFloatBoss = paradeFloatBoss;
    
    public void Enter()
    {
    }

    public void Execute()
    {
    }

    public void Exit()
    {
    }
}
