/*
 * Pulls every active familiar to the orchestrator's position and then hands each one to the spiral
 * attack. Enter stops pathfinding, plays the centering animation and starts the travel coroutine
 * on each familiar. The coroutine reads the travel time and easing curve from the first familiar.
 * Every frame it moves all familiars from their starting positions toward the center, and at the
 * end it snaps them onto it. Leaving this state is driven by the orchestrator's SpiralAttackState
 * call, not by Execute.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.StateMachine;
using UnityEngine;

public class DraculaFamiliarsBossOrchestratorJumpAtCenterState : IBossState
{
    private readonly DraculaFamiliarsBossOrchestrator _orchestrator;
    private readonly List<DraculaFamiliarBoss> _draculaFamiliarBosses;

    public DraculaFamiliarsBossOrchestratorJumpAtCenterState(DraculaFamiliarsBossOrchestrator draculaFamiliarsBossOrchestrator)
    {
        _orchestrator = draculaFamiliarsBossOrchestrator;
        // The list comes from the orchestrator when the state is built, so it reflects the
        // familiars that are active at construction time.
        _draculaFamiliarBosses = _orchestrator.ActiveEnemies();
    }

    public void Enter()
    {
        foreach (var familiar in _draculaFamiliarBosses)
        {
            familiar.IsPathfinding = false;
            familiar.Animator.Play("DraculaFamiliarCenterPosition");
            // The coroutine runs on the familiar, so it stops if that familiar's GameObject is
            // disabled or destroyed.
            familiar.StartCoroutine(SetFamiliarPositionAtCenter());
        }
    }

    public IEnumerator SetFamiliarPositionAtCenter()
    {
        var currentTime = 0f;
        // Indexing the first entry requires at least one familiar, and every familiar follows the
        // first one's timing and curve.
        var duration = _draculaFamiliarBosses[0].JumpTravelTime;
        var curve = _draculaFamiliarBosses[0].CenterTravelCurve;
        var destination = _orchestrator.transform.position;

        var familiarsInitialPosition = new List<Vector3>();

        foreach (var familiar in _draculaFamiliarBosses)
        {
            familiarsInitialPosition.Add(familiar.transform.position);
        }

        // Example: with a 0.5 s travel time and 0.25 s elapsed, normalized is 0.5, so each
        // familiar sits at curve(0.5) of the way from its start to the center.
        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            var normalized = currentTime / duration;

            for (var i = 0; i < _draculaFamiliarBosses.Count; i++)
            {
                _draculaFamiliarBosses[i].transform.position = Vector3.Lerp(familiarsInitialPosition[i], destination, curve.Evaluate(normalized));
            }

            yield return null;
        }

        // The final frame can push normalized past 1, so positions are snapped exactly onto the
        // center before the attack state takes over.
        foreach (var familiar in _draculaFamiliarBosses)
        {
            familiar.transform.position = destination;
            _orchestrator.SpiralAttackState(familiar);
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
