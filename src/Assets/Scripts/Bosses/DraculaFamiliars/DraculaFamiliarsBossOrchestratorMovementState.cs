/*
 * Puts every active familiar back into normal roaming. On entry each familiar's rigidbody becomes
 * dynamic again, attacking and hurt reactions are re-enabled, speed is recalculated and the walk
 * animation plays. The per-frame callbacks do nothing.
 */
using System.Collections.Generic;
using CalveDex.StateMachine;
using UnityEngine;

public class DraculaFamiliarsBossOrchestratorMovementState : IBossState
{
    private readonly List<DraculaFamiliarBoss> _draculaFamiliarBosses;
    private Vector3 _targetPosition;

    public DraculaFamiliarsBossOrchestratorMovementState(DraculaFamiliarsBossOrchestrator draculaFamiliarsBossOrchestrator)
    {
        _draculaFamiliarBosses = draculaFamiliarsBossOrchestrator.ActiveEnemies();
    }

    public void Enter()
    {
        foreach (var familiar in _draculaFamiliarBosses)
        {
            // Turning off kinematic lets physics and pathfinding move the familiar again after the
            // spiral attack's frozen phase.
            familiar.Rigidbody2D.isKinematic = false;
            familiar.EnableCanAttack();
            familiar.ToggleHurtReaction(true);
            familiar.RefreshFinalSpeed();
            familiar.Animator.Play("Walk");
        }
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
