/*
 * Ranged enemy run by a small state machine. Movement chases the player; Attack switches to the
 * attack state, then 0.8 s later to idle; idle switches to retreat after stopDuration; and retreat
 * returns to movement after a 2 s timer. isAttacking, set by the attack state, gates FireGun, and
 * SpawnBullet aims the projectile toward the player side computed each Update.
 */
using UnityEngine;
using System.Collections;
using CalveDex.StateMachine;

public class CannonnerEnemy : Enemy
{
    [SerializeField] private Transform _spriteOriginTransform;
    private Vector3 _spriteOriginStartingLocalPosition;

    [SerializeField] private float _attacksInterval;

    [SerializeField] private float _attackDistance = 0.5f;
    [SerializeField] private float _attackRateMultiplier = .5f;

    [SerializeField] private float _fireOffsetX = 0.1f;
    [SerializeField] private float _fireOffsetY;

    /// <summary>
    /// True only while the attack state is active; FireGun does nothing otherwise.
    /// </summary>
    public bool isAttacking;
    private float _attacksIntervalCountdown;

    public float _projectileCount = 1;
    public EnemyCannonProjectile _weapon;
    public float reloadDuration = .5f;

    private CannonnerAttackState attackState;
    private CannonnerMovementState movementState;
    private CannonnerRetreatState retreatState;
    private CannonnerIdleState idleState;

    StateMachine _stateMachine;

    public bool isRunning = true;

    public float stopDuration;

    private Coroutine _updateTargetPositionRoutine;
    public bool isRetreating;

    private bool shouldAimRight;
    private Vector2 aim;

    public void InitStateMachine()
    {
        _stateMachine = new StateMachine();

        movementState = new CannonnerMovementState(this);
        attackState = new CannonnerAttackState(this);
        retreatState = new CannonnerRetreatState(this);
        idleState = new CannonnerIdleState(this);
    }

    protected override void OnEnable()
    {
        // A random start inside the cooldown staggers enemies enabled together.
        _attacksIntervalCountdown = Random.Range(0, _data.CalcCooldown());

        InitStateMachine();
        // Detached so the retreat point, placed in world space, stays put while the enemy moves.
        TargetTransform.parent = null;
        _stateMachine.ChangeState(movementState);

        base.OnEnable();
    }

    private void Start()
    {
        _spriteOriginStartingLocalPosition = _spriteOriginTransform.localPosition;
    }

    protected override void Update()
    {
        if (CalveDex.Managers.GameplayManager.Services.GameState != CalveDex.Managers.GameplayManager.GameplayState.Playing) return;

        if (_isDead)
        {
            Animator.SetTrigger("takeDamage");
            return;
        }

        base.Update();

        // Aim follows the player, while the sprite below faces the pathfinding target instead,
        // which differs from the player during retreat.
        shouldAimRight = transform.position.x < PlayerRef.GetPlayerPosition().x;
        aim = shouldAimRight ? Vector2.right : Vector2.left;

        Animator.SetBool("isRunning", isRunning);

        // Undoes the FreezeAll set by the attack and idle states once the enemy is running again.
        if (isRunning)
        {
            Rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
        }

        SpriteRenderer.flipX = DestinationSetter.target.position.x < transform.position.x;
        _stateMachine.ExecuteStateUpdate();
    }

    public override void Attack()
    {
        base.Attack();
        _stateMachine.ChangeState(attackState);
        StartCoroutine(delayIdleStateChange());
        _attacksIntervalCountdown = 0;
    }

    private IEnumerator delayIdleStateChange()
    {
        yield return new WaitForSeconds(.8f);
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
        // With the default multiplier of 0.5, the counter needs 40 s of summed deltaTime to reach
        // 20.
        _attacksIntervalCountdown += Time.deltaTime * _attackRateMultiplier;

        return !_isDead &&
            _attacksIntervalCountdown >= 20 && 
            Vector2.Distance(transform.position, PlayerRef.GetPlayerPosition()) < _attackDistance;
    }

    public void FireGun()
    {
        if (isAttacking)
        {
            SpawnBullet();
        }
    }


    public void SetRetreat()
    {
        // Starts the 2 s timer that returns to movement, even when a retreat is already underway.
        CloseRetreat();

        if (!isRetreating)
        {
            isRetreating = true;
            
            // The target mirrors the player through the enemy: with the enemy at (2,0) and the
            // player at (0,0), the target is (4,0).
            Vector3 newtargetposition = transform.position - PlayerRef.GetPlayerPosition();

            Vector3 _retreatTargetPosition = this.transform.position + newtargetposition;

            TargetTransform.position = _retreatTargetPosition;
            DestinationSetter.target = TargetTransform;
        }
    }

    public void SpawnBullet()
    {
        // Aimed from CenterPosition rather than from the transform origin.
        var _dir = PlayerRef.GetPlayerPosition() - CenterPosition;

        _weapon.isRight = shouldAimRight;
        _weapon.SetTargetPosition(_dir);
        // E.g. facing left with _fireOffsetX 0.1 shifts the muzzle to (-0.1, _fireOffsetY).
        _weapon.FireOffset(aim * _fireOffsetX + Vector2.up * _fireOffsetY);
        _weapon.Fire(_data);
    }

    public IEnumerator RetreatTimer()
    {
        yield return new WaitForSeconds(2);
        ChangeToMovementState();
    }

    public void CloseRetreat()
    {
        StartCoroutine(RetreatTimer());
    }
}
