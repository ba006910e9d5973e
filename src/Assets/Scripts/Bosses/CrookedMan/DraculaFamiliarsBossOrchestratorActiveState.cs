/*
 * Puts the familiar orchestrator into its active phase. On entry it spawns three familiar bosses
 * evenly spaced on a circle of radius one around the orchestrator. Each familiar is linked back to
 * the orchestrator, added as a child enemy and given a boss arrow connector. The orchestrator's
 * shared health is then recalculated from the children, and refreshed again whenever any child
 * takes damage without dying.
 */
using CalveDex.Managers;
using CalveDex.StateMachine;
using UnityEngine;

public class DraculaFamiliarsBossOrchestratorActiveState : IBossState
{
    private readonly DraculaFamiliarsBossOrchestrator _orchestrator;

    public DraculaFamiliarsBossOrchestratorActiveState(DraculaFamiliarsBossOrchestrator orchestrator)
    {
        _orchestrator = orchestrator;
    }

    public void Enter()
    {
        var pos = _orchestrator.transform.position;

        // The angle is in radians and steps by a third of a turn (about 2.09), so the three spawns
        // sit 120° apart, starting from a fixed offset.
        for (var i = 0; i < 3; i++)
        {
            var angle = 90f + i / 3f * Mathf.PI * 2;
            var vec = pos + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle));

            var familiar = (DraculaFamiliarBoss)EnemyManager.Services.SpawnNonWaveEnemyAtPosition(vec,
                _orchestrator.DraculaFamiliarBossPrefab);

            familiar.Initialize(_orchestrator);
            familiar.TookDamageNoDeath += OnChildEnemyTookDamageNoDeath;

            _orchestrator.AddChildEnemy(familiar);
            GameplayManager.Services.bossArrowManager.SpawnBossArrowConnector(familiar.transform);
        }

        // This runs only after all three children are registered, so the collective maximum
        // includes every familiar.
        _orchestrator.RefreshCollectiveMaxHp();
    }

    /// <summary>
    /// Damage that kills a child does not raise this event, so only non-lethal hits refresh the
    /// shared health bar from here.
    /// </summary>
    private void OnChildEnemyTookDamageNoDeath(float realDamage)
    {
        _orchestrator.RefreshCollectiveHp();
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
