/*
 * Moves Dracula and his clones from the boss's position to different room corners in bat form,
 * then hands over to the summon-fire state. Enter turns off the hurt reaction, fires the transform
 * triggers and stops pathfinding. The animation-finished callback runs SummonClones, which gives
 * the boss one random corner and each clone a different one, prepares the clones and starts a
 * coroutine on the boss. The coroutine moves everyone along an animation curve for a fixed travel
 * time, snaps them onto their targets and switches state. The reached-destination checks return
 * false until SummonClones has run.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;

public class DraculaSummonClonesState : IBossState {
    private DraculaBoss _draculaBoss;
    /// <summary>
    /// Set by SummonClones and cleared on each Enter, so DraculaAndClonesReachedDestination stays
    /// false until this round's targets exist.
    /// </summary>
    private bool _summonedClones = false;

    public DraculaSummonClonesState(DraculaBoss draculaBoss) {
        _draculaBoss = draculaBoss;
    }

    #region State Methods
    public void Enter() {
        _draculaBoss.ToggleHurtReaction(false);
        _draculaBoss.Animator.SetTrigger("DraculaUntransformAttack");
        _draculaBoss.Animator.SetTrigger("DraculaBatTransform");
        
        // The flag is cleared only when the boss has an AIPath; the unsummon state's Exit sets it
        // back under the same check.
        if(_draculaBoss.AIPath != null) {
            _draculaBoss.IsPathfinding = false;
        }
        
        _summonedClones = false;
    }

    public void Execute() {}

    public void Exit() {}

    public void OnAnimationFinished() {
        SummonClones();
    }
    #endregion

    public void SummonClones() {
        // This is a copy, so removing picked corners never changes the boss's own list. The boss
        // and each clone take one corner, so the list must hold at least one more entry than
        // DraculaClones has.
        List<Transform> posList = new List<Transform>(_draculaBoss.RoomCornerTransforms);

        // Colliders stay off during the flight; DraculaSummonFireState.Enter turns them back on.
        _draculaBoss.HurtboxCollider2D.enabled = false;
        _draculaBoss.EnvironmentCollider2D.enabled = false;

        int randomIndex = Random.Range(0, posList.Count);

        _draculaBoss.TargetTransform = posList[randomIndex];

        // Removing each pick keeps every corner distinct; e.g. with four corners and three clones,
        // the boss takes one and the clones take the other three in random order.
        posList.RemoveAt(randomIndex);

        _draculaBoss.UpdateFlipSpriteX_LookAtTargetTransform();

        // Summon clones
        foreach (Enemy draculaClone in _draculaBoss.DraculaClones) {
            draculaClone.gameObject.SetActive(true);

            // Every clone starts on the boss, so the coroutine can use the boss's start position
            // as each clone's start too.
            draculaClone.transform.position = _draculaBoss.transform.position;
            randomIndex = Random.Range(0, posList.Count);

            draculaClone.TargetTransform = posList[randomIndex];

            posList.RemoveAt(randomIndex);

            // Pathfinding is turned off because the coroutine sets transform positions directly.
            if (draculaClone.AIPath != null) {
                draculaClone.AIPath.enabled = false;
                draculaClone.IsPathfinding = false;
            }

            draculaClone.DisableRunning();
            draculaClone.HurtboxCollider2D.enabled = false;
            draculaClone.EnvironmentCollider2D.enabled = false;
            draculaClone.Animator.SetBool("DraculaClone", true);
            draculaClone.Animator.SetTrigger("DraculaBatSwarm");

            Vector2 difference = GetDifferenceToEnemyDestination(draculaClone);

            GameplayManager.Services.bossArrowManager.SpawnBossArrowConnector(draculaClone.transform);

            // A target to the right gives a positive x difference and sets flipX.
            draculaClone.SpriteRenderer.flipX = difference.x > 0;
        }

        _summonedClones = true;
        // The coroutine runs on the boss because this state class is not a MonoBehaviour.
        _draculaBoss.StartCoroutine(Co_MoveDraculaAndClonesToDestination());
    }

    // The usage of "Enemy" should only be provided so that we can reuse the approach so there is no redundancy
    public bool DraculaAndClonesReachedDestination() {
        if (!_summonedClones) return false;

        // Starts from the boss's result and ANDs in each active clone, so one clone still
        // travelling keeps the result false; inactive clones are skipped.
        bool reached = EnemyReachedDestination(_draculaBoss);

        foreach (Enemy draculaClone in _draculaBoss.DraculaClones) {
            if (draculaClone.gameObject.activeSelf) {
                reached &= EnemyReachedDestination(draculaClone);
            }
        }

        return reached;
    }

    public bool EnemyReachedDestination(Enemy enemy) {
        Vector2 difference = GetDifferenceToEnemyDestination(enemy);

        bool reached = (difference.magnitude <= _draculaBoss.DestinationStopDistance);
        // An enemy counts as arrived when it is within DestinationStopDistance or its velocity
        // points away from the target: an offset of (2,0) with velocity (-1,0) gives a dot product
        // of -2, so it is snapped onto the target. With zero velocity the dot product is 0, and
        // only the distance check applies.
        bool passed = Vector2.Dot(difference, enemy.Rigidbody2D.velocity) < 0;

        if (passed) {
            enemy.transform.position = enemy.TargetTransform.position;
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

    private IEnumerator Co_MoveDraculaAndClonesToDestination() {
        float currentTime = 0f;
        float duration = _draculaBoss.BatTransformTravelTime;
        AnimationCurve curve = _draculaBoss.BatTransformTravelAnimationCurve;

        Vector3 initialPosition = _draculaBoss.transform.position;
        
        Enemy[] clones = _draculaBoss.DraculaClones;

        while (currentTime < duration) {
            currentTime += Time.deltaTime;

            float t = currentTime / duration;

            // LerpUnclamped lets curve values outside 0 to 1 overshoot the path, and t can pass 1
            // on the last frame, which the snap after the loop covers.
            _draculaBoss.transform.position = Vector3.LerpUnclamped(initialPosition, _draculaBoss.TargetTransform.position, curve.Evaluate(t));

            for (int i = 0; i < clones.Length; i++) {
                if (clones[i].gameObject.activeSelf) {
                    clones[i].transform.position = Vector3.LerpUnclamped(initialPosition, clones[i].TargetTransform.position, curve.Evaluate(t));
                }
            }

            yield return null;
        }

        // Snapping gives exact end positions whatever the frame timing or the curve's final value.
        _draculaBoss.transform.position = _draculaBoss.TargetTransform.position;

        for (int i = 0; i < clones.Length; i++) {
            if (clones[i].gameObject.activeSelf) {
                clones[i].transform.position = clones[i].TargetTransform.position;
            }
        }

        _draculaBoss.TriggerBatTransformEndSFX();

        // The state changes here, not in Execute, so it happens only after the travel ends.
        _draculaBoss.SwitchToSummonFireState();
    }
}
