/*
 * Brings Dracula and his surviving clones back to the room centre after the fire phase, removes
 * the clones and moves on to the bite state. Enter frees the position axes and starts an idle
 * coroutine that plays the bat transform, waits, turns off colliders and records the active
 * clones. It then sets targets and velocities toward the centre and starts a curve-driven move.
 * When the move ends, everyone is snapped to the centre, idle and mist effects play, and the
 * recorded clones are deactivated before the state switches. Exit restores pathfinding and the
 * boss colliders and clears the clone list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DraculaUnsummonClonesState : IBossState {
    private DraculaBoss _draculaBoss;

    /// <summary>
    /// Filled when the idle wait ends and pruned by EveryoneReachedDestination; Exit clears it.
    /// </summary>
    private List<Enemy> _remainingClones = new List<Enemy>();
    private bool _destinationSet = false;

    public DraculaUnsummonClonesState(DraculaBoss draculaBoss) {
        _draculaBoss = draculaBoss;
    }

    #region State Methods
    public void Enter() {
        // Only rotation stays frozen, which undoes the position freeze set by the summon-fire
        // state so the boss can travel.
        _draculaBoss.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
        _draculaBoss.StartCoroutine(Co_IdleForDuration(_draculaBoss.UnsummonClonesIdlingDuration));

        _destinationSet = false;
        _draculaBoss.Animator.SetBool("isRunning", false);
    }

    public void Execute() {}

    public void Exit() {
        if (_draculaBoss.AIPath != null) {
            _draculaBoss.IsPathfinding = true;
        }

        _draculaBoss.HurtboxCollider2D.enabled = true;
        _draculaBoss.EnvironmentCollider2D.enabled = true;
        _remainingClones.Clear();
    }

    public void OnAnimationFinished() {}
    #endregion

    public void SetDraculaAndClonesToMoveToCenter() {
        Transform center = _draculaBoss.RoomCenterTransform;

        _draculaBoss.TargetTransform = center;

        Vector2 difference = GetDifferenceToEnemyDestination(_draculaBoss);

        // The velocity points straight at the centre at finalSpeed times
        // BatTransformSpeedModifier. EnemyReachedDestination tests its direction with a dot
        // product, while the coroutine sets the positions.
        _draculaBoss.Rigidbody2D.velocity = difference.normalized * _draculaBoss.finalSpeed * _draculaBoss.BatTransformSpeedModifier;

        foreach (Enemy draculaClone in _remainingClones) {
            draculaClone.TargetTransform = center;
            difference = GetDifferenceToEnemyDestination(draculaClone);
            draculaClone.Rigidbody2D.velocity = difference.normalized * _draculaBoss.finalSpeed * _draculaBoss.BatTransformSpeedModifier;
        }

        _destinationSet = true;
        _draculaBoss.StartCoroutine(Co_MoveDraculaAndClonesToDestination());
    }

    public bool EveryoneReachedDestination() {
        if (!_destinationSet) return false;

        bool reached = EnemyReachedDestination(_draculaBoss);
        
        // Loops over a snapshot so clones can be removed mid-loop. Dead clones are also
        // deactivated, clones that are already inactive are just dropped, and neither holds back
        // the result.
        foreach (Enemy draculaClone in _remainingClones.ToArray()) {
            if (draculaClone._isDead || !draculaClone.gameObject.activeSelf) {
                if (draculaClone._isDead) {
                    draculaClone.gameObject.SetActive(false);
                }

                _remainingClones.Remove(draculaClone);
            } else {
                reached &= EnemyReachedDestination(draculaClone);
            }
        }

        return reached;
    }

    public bool EnemyReachedDestination(Enemy enemy) {
        Vector2 difference = GetDifferenceToEnemyDestination(enemy);

        bool reached = (difference.magnitude <= _draculaBoss.DestinationStopDistance);
        // A stopped enemy gives a dot product of 0, so it counts as arrived only through the
        // distance check.
        bool passed = Vector2.Dot(difference, enemy.Rigidbody2D.velocity) < 0;

        if (passed) {
            enemy.transform.position = enemy.TargetTransform.position; // Snaps the enemy into position when we confirm the position has been surpased
        }

        if (reached || passed) {
            enemy.Rigidbody2D.velocity = Vector2.zero;
        }

        return reached || passed;
    }

    public Vector2 GetDifferenceToEnemyDestination(Enemy enemy) {
        Vector2 enemyPosition = enemy.transform.position;
        Vector2 difference = (Vector2)enemy.TargetTransform.position - enemyPosition;

        return difference;
    }

    private IEnumerator Co_IdleForDuration(float duration) {
        _draculaBoss.Animator.SetTrigger("DraculaBatTransform");

        foreach (Enemy draculaClone in _draculaBoss.DraculaClones) {
            if (draculaClone.gameObject.activeSelf) {
                draculaClone.Animator.SetTrigger("DraculaBatTransform");
            }
        }
        // The colliders and the clone list are set after the wait, so clones deactivated during
        // the idle time are left out.
        yield return new WaitForSeconds(duration);
        _draculaBoss.HurtboxCollider2D.enabled = false;
        _draculaBoss.EnvironmentCollider2D.enabled = false;
        _draculaBoss.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;

        foreach (Enemy draculaClone in _draculaBoss.DraculaClones) {
            if (draculaClone.gameObject.activeSelf) {
                _remainingClones.Add(draculaClone);
                draculaClone.HurtboxCollider2D.enabled = false;
                draculaClone.EnvironmentCollider2D.enabled = false;
            }
        }

        SetDraculaAndClonesToMoveToCenter();
    }

    private IEnumerator Co_MoveDraculaAndClonesToDestination() {
        float currentTime = 0f;
        float duration = _draculaBoss.BatTransformTravelTime;
        AnimationCurve curve = _draculaBoss.BatTransformTravelAnimationCurve;

        // Unlike the summon travel, everyone moves to one shared centre from their own start
        // point. Lerp clamps the curve value to 0 to 1, so nobody overshoots.
        Vector3 destination = _draculaBoss.RoomCenterTransform.position;

        Vector3 draculaInitialPosition = _draculaBoss.transform.position;

        Enemy[] clones = _draculaBoss.DraculaClones;
        // Start positions are read from indexes 0 to 2, and the loop indexes this array for each
        // clone, so DraculaClones must hold exactly three entries.
        Vector3[] cloneInitialPositions = new Vector3[] { clones[0].transform.position, clones[1].transform.position, clones[2].transform.position };

        while (currentTime < duration) {
            currentTime += Time.deltaTime;

            float t = currentTime / duration;

            _draculaBoss.transform.position = Vector3.Lerp(draculaInitialPosition, destination, curve.Evaluate(t));

            for (int i = 0; i < clones.Length; i++) {
                if (clones[i].gameObject.activeSelf) {
                    clones[i].transform.position = Vector3.Lerp(cloneInitialPositions[i], destination, curve.Evaluate(t));
                }
            }

            yield return null;
        }

        _draculaBoss.transform.position = destination;

        foreach (Enemy draculaClone in clones) {
            if (draculaClone.gameObject.activeSelf) {
                draculaClone.transform.position = destination;
            }
        }
        // Animator.Play jumps straight to the idle state rather than waiting on a trigger.
        _draculaBoss.Animator.Play("Dracula_Idle");
        _draculaBoss.MistIndicatorVFX();
        UnsummonClones();
    }

    private void UnsummonClones() {
        foreach (Enemy clone in _remainingClones) {
            clone.gameObject.SetActive(false);
        }

        // When a state is queued, bite is added at the front of the queue before the switch to the
        // queued next state; otherwise the switch goes directly to bite.
        if (_draculaBoss.HasQueuedState) {
            _draculaBoss.AddFrontQueueState(_draculaBoss.EnemyBiteState);
            _draculaBoss.SwitchToQueuedNextState();
        } else {
            _draculaBoss.SwitchToEnemyBiteState();
        }
    }
}
