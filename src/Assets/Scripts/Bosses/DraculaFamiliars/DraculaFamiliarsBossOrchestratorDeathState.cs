/*
 * A death state for the familiar orchestrator: it accepts the orchestrator but stores nothing and
 * does nothing on any callback.
 */
using CalveDex.StateMachine;

public class DraculaFamiliarsBossOrchestratorDeathState : IBossState
{
    public DraculaFamiliarsBossOrchestratorDeathState(DraculaFamiliarsBossOrchestrator draculaFamiliarsBossOrchestrator)
    {
    }

    public void Enter()
    {
    }

    public void Execute()
    {
    }

    public void Exit()
    {
    }
    
    public void OnAnimationFinished()
    {
    }
}
