/*
 * Runs a phase in which the boss chases other enemies and bites them to heal. Enter starts a
 * coroutine that picks the nearest enemy with a clear path, and it picks again on a timer or when
 * that enemy dies. Execute lunges once the target is in range and unobstructed, then kills it on
 * contact during the lunge. The state ends either when the coroutine's total timer runs out before
 * an attack begins or when the bite animation finishes. Both paths queue EnergyBeamState and send
 * the boss to a corner.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using CalveDex.Managers;
using CalveDex.StateMachine;

public class DraculaEnemyBiteState : IBossState {

    /// <summary>
    /// While this is non-null, ReplaceTarget is subscribed to its OnDead event, so every path that
    /// clears or swaps it removes that listener first.
    /// </summary>
    private Enemy _targetEnemy;
    private Coroutine _searchRoutine;

    private readonly DraculaBoss _draculaBoss;

    private readonly int _enemyLayer;
    private readonly int _environmentLayer;
    private readonly float _collisionRadius;

    /// <summary>
    /// Attack sets _isAttacking and only OnAnimationFinished clears it; _hasBitten keeps one lunge
    /// from biting more than once.
    /// </summary>
    private bool _isAttacking = false;
    private bool _hasBitten = false;
    private float _currentTimeBeforeReplaceTarget = 0;
    private float _totalStateTime = 0;
    private bool ReplaceTargetTimerHasElapsed => _currentTimeBeforeReplaceTarget >= _draculaBoss.EnemyBiteReplaceTargetBuffer;
    private bool EnemyStateTimerHasElapsed => _totalStateTime >= _draculaBoss.EnemyBiteStateDuration;

    /// <summary>
    /// Measures from the boss to its TargetTransform, which SetupTarget points at the chosen enemy.
    /// </summary>
    private bool CanBiteTargetEnemy => !_hasBitten && _targetEnemy != null && GetDifferenceToEnemyDestination(_draculaBoss).magnitude < _draculaBoss.EnemyBiteDistance;

    public DraculaEnemyBiteState(DraculaBoss draculaBoss) {
        _draculaBoss = draculaBoss;

        _enemyLayer = LayerMask.GetMask("Enemy");
        // Both walls and gates block the line-of-sight test in CanAttack.
        _environmentLayer = LayerMask.GetMask("Environment") | LayerMask.GetMask("Gate");
        // Falls back to 1.5 when the environment collider is not a circle.
        _collisionRadius = _draculaBoss.EnvironmentCollider2D is CircleCollider2D c ? c.radius : 1.5f;
    }

    public void Enter() {
        _currentTimeBeforeReplaceTarget = 0;
        _totalStateTime = 0;

        _hasBitten = false;
        _isAttacking = false;

        _draculaBoss.Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;

        _draculaBoss.ResumeRunning();
        _draculaBoss.TargetTransform = _draculaBoss.PlayerRef.transform;
        _draculaBoss.DestinationSetter.target = _draculaBoss.TargetTransform;
        // The coroutine picks the first enemy, so TargetTransform is the player only until its
        // first step runs.
        _searchRoutine = _draculaBoss.StartCoroutine(Co_ActivelySearchForTargets());

        _draculaBoss.ToggleHurtReaction(true);
        _draculaBoss.Animator.SetBool("isRunning", true);
    }
    public void Execute() {
        if (_isAttacking)
        {
            // During the lunge the bite lands as soon as the boss is within EnemyBiteDistance of
            // the target, while friction slows the lunge.
            if (CanBiteTargetEnemy) { BiteTargetEnemy(); }
            _draculaBoss.ApplyStoppingFriction();
            return;
        }

        _draculaBoss.UpdateFlipSpriteX_LookAtTargetTransform();

        if (CanAttack()) { Attack(); }
    }
    public void Exit() {
        if (_searchRoutine != null){
            _draculaBoss.StopCoroutine(_searchRoutine);
        }
        if (_targetEnemy != null) {
            // Detaching here stops a later death of this enemy from calling ReplaceTarget after
            // the state has been left.
            _targetEnemy.OnDead.RemoveListener(ReplaceTarget);
        }
        _draculaBoss.ResumeRunning();
    }

    public void OnAnimationFinished()
    {
        _isAttacking = false;
        SwitchToNextState();
    }

    private void BiteTargetEnemy() {
        if (_targetEnemy != null) {
            // Unsubscribing before Die means an OnDead raised for this kill does not start a new
            // target search.
            _targetEnemy.OnDead.RemoveListener(ReplaceTarget);
            if (!_targetEnemy._isDead) {
                _targetEnemy.Die(false);
                // Heals by a share of starting HP, with no cap in this code. For example,
                // InitialHP 1000 and EnemyBiteHealPercentage 0.1 add 100. An enemy that is already
                // dead is released without healing.
                _draculaBoss.HP += _draculaBoss.InitialHP * _draculaBoss.EnemyBiteHealPercentage;
            }
            
            _targetEnemy = null;
            _hasBitten = true;
        }
    }

    private IEnumerator Co_ActivelySearchForTargets() {
        SetupTarget();

        // Runs once per frame until an attack starts or EnemyBiteStateDuration passes. Every
        // EnemyBiteReplaceTargetBuffer seconds it picks the closest target again.
        while (!_isAttacking && !EnemyStateTimerHasElapsed)
        {
            _currentTimeBeforeReplaceTarget += Time.deltaTime;
            _totalStateTime += Time.deltaTime;
            if(ReplaceTargetTimerHasElapsed)
            {
                ReplaceTarget();
            }
            yield return null;
        }

        // When an attack has started, OnAnimationFinished handles the exit instead, so the switch
        // happens only once.
        if (!_isAttacking)
        {
            SwitchToNextState();
        }
    }

    private void SwitchToNextState()
    {
        // EnergyBeamState goes to the back of the queue; the corner state calls
        // SwitchToQueuedNextState when it arrives.
        _draculaBoss.AddBackQueueState(_draculaBoss.EnergyBeamState);
        _draculaBoss.SwitchToMoveToCornerState();
    }

    private bool CanAttack() {
        if (_isAttacking || _targetEnemy == null) { return false; }

        Vector2 toEnemyVector = GetDifferenceToEnemyDestination(_draculaBoss);
        float distance = toEnemyVector.magnitude;
        if (distance > _draculaBoss.EnemyBiteAttackRange) { return false; }

        RaycastHit2D hit = Physics2D.CircleCast(_draculaBoss.transform.position, _collisionRadius, toEnemyVector.normalized, distance, _environmentLayer);
        return hit.collider == null;
    }
    private void Attack() {
        _isAttacking = true;
        _draculaBoss.DisableRunning();
        _draculaBoss.LungeTowardsTarget();
        _draculaBoss.UpdateFlipSpriteX_LookAtTargetTransform();

        _draculaBoss.Animator.SetTrigger("DraculaFeedBite");
    }

    private void SetupTarget()
    {
        _targetEnemy = GetClosestEnemy();
        if (_targetEnemy != null)
        {
            _draculaBoss.TargetTransform = _targetEnemy.transform;
            _targetEnemy.OnDead.AddListener(ReplaceTarget);
        }
        else
        {
            _draculaBoss.TargetTransform = _draculaBoss.PlayerRef.transform;
        }
    }

    private void ReplaceTarget()
    {
        // Resetting here means an enemy's death also restarts the countdown to the next target
        // swap.
        _currentTimeBeforeReplaceTarget = 0;
        
        if (_targetEnemy != null)
        {
            _targetEnemy.OnDead.RemoveListener(ReplaceTarget);   
        }

        _targetEnemy = null;
        _draculaBoss.TargetTransform = null;
        SetupTarget();
    }

    #region Targeting

    private Enemy GetClosestEnemy()
    {
        List<Enemy> enemiesNearby = new();

        // Only Enemy-layer colliders within EnemySearchRadius count, and the boss's own collider
        // is skipped.
        Collider2D[] collidersWithinRange = Physics2D.OverlapCircleAll(_draculaBoss.CenterPosition, _draculaBoss.EnemySearchRadius, _enemyLayer);
        if(collidersWithinRange.Length > 0)
        {
            foreach(var collider in collidersWithinRange)
            {
                if(collider.gameObject != _draculaBoss.gameObject && collider.TryGetComponent<Enemy>(out var enemy))
                {
                    enemiesNearby.Add(enemy); 
                }
            }
        }
        else
        {
            // This global fallback runs only when the overlap finds no collider at all. If it
            // finds only the boss, the list stays empty and null is returned.
            enemiesNearby = EnemyManager.Services.EnemiesAlive.ToList();
        }

        enemiesNearby = SortEnemiesByDistance(_draculaBoss.CenterPosition, enemiesNearby);
        if (enemiesNearby.Count < 1) { return null; }

        // find closest enemy that is not behind a wall and closest to beginning of list
        Vector2 origin = _draculaBoss.CenterPosition;
        foreach (var enemy in enemiesNearby)
        {
            Vector2 direction = (Vector2)enemy.CenterPosition - origin;
            float distance = direction.magnitude;
            // Uses a fixed 1.5 radius here rather than _collisionRadius.
            RaycastHit2D hit = Physics2D.CircleCast(origin, 1.5f, direction.normalized, distance, _environmentLayer);
            if (hit.collider == null) { return enemy; }
        }

        // targets can't be found, return last one in the list farthest away from origin position
        return enemiesNearby.LastOrDefault();
    }

    private List<Enemy> SortEnemiesByDistance(Vector2 position, List<Enemy> enemies)
    {
        enemies.Sort((damageableA, damageableB) =>
        {
            // Squared distances give the same order as true distances without taking a square
            // root.
            float distanceToA = ((Vector2)damageableA.CenterPosition - position).sqrMagnitude;
            float distanceToB = ((Vector2)damageableB.CenterPosition - position).sqrMagnitude;

            return distanceToA.CompareTo(distanceToB);
        });

        return enemies;
    }

    /// <summary>
    /// Accepts any Enemy; this state passes the boss to get its vector to its own TargetTransform.
    /// </summary>
    public Vector2 GetDifferenceToEnemyDestination(Enemy enemy)
    {
        Vector2 currentPosition = enemy.transform.position;
        Vector2 destination = enemy.TargetTransform.position;
        return destination - currentPosition;
    }

    #endregion
}
