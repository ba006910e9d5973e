/*
 * Runs a cannon enemy through four states. Movement chases the player, Attack fires, Idle freezes
 * the enemy in place, and Retreat runs to a point mirrored away from the player. OnEnable builds
 * the states and enters Movement. When CanAttack passes, Attack switches to the attack state, and
 * 0.8 s later a coroutine switches to Idle. Idle then chooses Retreat or Movement from
 * attackCounter. SetRetreat starts a 2-second timer that returns the enemy to Movement. FireGun
 * spawns a projectile only while isAttacking is set by the attack state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using Pathfinding;
using UnityEngine;

public class SuperCannonnerEnemy : Enemy
{
    [SerializeField] private float _attackDistance = 0.5f;
    [SerializeField] private float _attackRateMultiplier = 0.5f;
    [SerializeField] private float _fireOffsetX = 0.1f;
    [SerializeField] private float _fireOffsetY;

    [SerializeField] private Transform _spriteOriginTransform;
    /// <summary>
    /// Captured once in Start.
    /// </summary>
    private Vector3 _spriteOriginStartingLocalPosition;
    
    [SerializeField] private float _attacksInterval;
    public bool isAttacking;
    private float _attacksIntervalCountdown;
    public EnemyCannonProjectile _weapon;
    
    // SuperCannonner AI
    SuperCannonnerAttackState attackState;
    SuperCannonnerMovementState movementState;
    SuperCannonnerRetreatState retreatState;
    SuperCannonnerIdleState idleState;
    CalveDex.StateMachine.StateMachine _stateMachine;

    public float stopDuration = 0.0f;
    public float _projectileCount = 1;
    public float reloadDuration = 0.5f;

    private Coroutine _updateTargetPositionRoutine;
    
    public bool isRunning = true;
    public bool isRetreating;
    bool shouldAimRight;
    Vector2 aim;
    /// <summary>
    /// Advanced and wrapped by the idle state, which uses it to choose between retreating and
    /// moving.
    /// </summary>
    public int attackCounter;

    public void InitStateMachine()
    {
        _stateMachine = new CalveDex.StateMachine.StateMachine();
        movementState = new SuperCannonnerMovementState(
            enemy: this);
        attackState = new SuperCannonnerAttackState(
            enemy: this);
        retreatState = new SuperCannonnerRetreatState(
            enemy: this);
        idleState = new SuperCannonnerIdleState(
            enemy: this);
    }

    protected override void OnEnable()
    {
        // A random starting point staggers the first attack across spawned enemies.
        _attacksIntervalCountdown = UnityEngine.Random.Range(0, _data.CalcCooldown());
        InitStateMachine();
        // Detaches the target so that, once SetRetreat moves it, it stays at that world position
        // instead of following the enemy.
        TargetTransform.parent = null;
        // The states must exist first, so InitStateMachine runs before this change.
        _stateMachine.ChangeState(movementState);
        base.OnEnable();
    }

    private void Start()
    {
        _spriteOriginStartingLocalPosition = _spriteOriginTransform.localPosition;
    }

    protected override void Update()
    {
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            return;
        
        if (_isDead)
        {
            Animator.SetTrigger($"takeDamage");
            return;
        }

        base.Update();
        
        shouldAimRight = transform.position.x < PlayerRef.GetPlayerPosition().x;
        aim = shouldAimRight ? Vector2.right : Vector2.left;

        Animator.SetBool("isRunning", isRunning);

        // Frees the position axes that the idle state freezes, keeping only rotation locked.
        if (isRunning) Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;

        SpriteRenderer.flipX =  DestinationSetter.target.position.x > transform.position.x;
        _stateMachine.ExecuteStateUpdate();
    }
    
    public override void Attack()
    {
        base.Attack();
        _stateMachine.ChangeState(attackState);
        // Idle follows 0.8 s after the attack state is entered.
        StartCoroutine(delayIdleStateChange());
        _attacksIntervalCountdown = 0;
    }

    private IEnumerator delayIdleStateChange()
    {
        yield return new WaitForSeconds(0.8f);
        _stateMachine.ChangeState(idleState);
    }
    
    public void ChangeToMovementState()
    {
        DestinationSetter.target = PlayerRef.transform;
        _stateMachine.ChangeState(movementState);
    }

    public void SetRetreatState()
    {
        _stateMachine.ChangeState(retreatState);
    }

    protected override bool CanAttack()
    {
        _attacksIntervalCountdown += Time.deltaTime * _attackRateMultiplier;
        // At a multiplier of 0.5, reaching 10 takes 20 seconds; unlike the rocket enemy, the
        // player must be closer than _attackDistance.
        return !_isDead && _attacksIntervalCountdown >= 10f && Vector2.Distance(transform.position, PlayerRef.GetPlayerPosition()) < _attackDistance;
    }

    public void FireGun()
    {
        if (isAttacking)
           
            SpawnBullet();
    }

    public void SetRetreat()
    {
        // The 2-second return timer starts on every call, before the isRetreating check.
        CloseRetreat();
        if (!isRetreating)
        {
            isRetreating = true;
            var cannonnerPosition = transform.position;
            var offsetDirection = cannonnerPosition - PlayerRef.GetPlayerPosition();
            // Mirrors the player across the enemy: enemy at (2,0) and player at (0,0) give (4,0).
            var finalDestination = cannonnerPosition + offsetDirection;
        
            TargetTransform.position = finalDestination;
            DestinationSetter.target = TargetTransform;
        }
    }

    public void SpawnBullet()
    {
        // The target is the offset from CenterPosition to the player, not a world position.
        var playerPosition = PlayerRef.GetPlayerPosition() - CenterPosition;
        _weapon.isRight = shouldAimRight;
        _weapon.SetTargetPosition(playerPosition);
        _weapon.FireOffset(aim * _fireOffsetX + Vector2.up * _fireOffsetY);
        _weapon.Fire(_data);
    }

    #region Retreat
    public IEnumerator RetreatTimer()
    {
        yield return new WaitForSeconds(2f);
        // Resets the pathfinding target to the player and enters Movement.
        ChangeToMovementState();
    }

    public void CloseRetreat()
    {
        StartCoroutine(RetreatTimer());
    }
    #endregion
}
