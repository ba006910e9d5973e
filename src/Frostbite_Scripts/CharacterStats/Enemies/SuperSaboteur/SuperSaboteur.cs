/*
 * Enemy that chases the player and throws bombs. A two-state machine alternates between movement
 * and attack: Attack switches to the attack state and starts a coroutine that returns to movement
 * after attackTime seconds. CanAttack adds time scaled by _attackRateMultiplier and allows an
 * attack once the countdown reaches 5, and Attack resets the countdown to zero. Bombs are aimed at
 * a player position refreshed only every two seconds, so they target where the player was when
 * last sampled.
 */
using CalveDex.Managers;
using CalveDex.StateMachine;
using System.Collections;
using UnityEngine;

public class SuperSaboteur : Enemy
{
    [SerializeField]
    private SuperSaboteurThrowBombWeapon _weapon;

    private float _attacksIntervalCountdown;

    [SerializeField]
    private float _attackRateMultiplier = 0.5f; 

    [SerializeField]
    private float _attacksInterval;

    [SerializeField]
    private float _fireOffsetX = 0.1f;

    [SerializeField]
    private float _fireOffsetY;

    private float currentTimer;
    private float updatePlayerPosition = 2f;
    private Vector3 playerPosition;

    public bool isRunning = true;

    public bool isAttacking = false;
    public float attackTime;

    private StateMachine _stateMachine;
    private SuperSaboteurAttackState _attackState;
    private SuperSaboteurMovementState _movementState;

    protected override void OnEnable()
    {
        // The random start lies between 0 and the cooldown, but the attack threshold is a fixed 5.
        // For example, a cooldown of 3 still leaves at least 2 units to accumulate.
        _attacksIntervalCountdown = Random.Range(0f, _data.CalcCooldown());
        // Detaching the target transform to the scene root keeps it from moving with this enemy.
        TargetTransform.parent = null;
        InitStateMachine();
        base.OnEnable();
    }

    private void InitStateMachine()
    {
        _stateMachine = new StateMachine();
        _movementState = new SuperSaboteurMovementState(this);
        _attackState = new SuperSaboteurAttackState(this);
        _stateMachine.ChangeState(_movementState);
    }

    protected override void Update()
    {
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
        {
            return;
        }

        // A dead enemy only re-triggers takeDamage and skips the base update, position sampling
        // and facing.
        if (_isDead)
        {
            Animator.SetTrigger("takeDamage");
            return;
        }

        base.Update();

        UpdatePlayerPosition();

        Animator.SetBool("isRunning", isRunning);

        // Faces right when the pathfinding target lies to its right.
        SpriteRenderer.flipX = DestinationSetter.target.position.x > transform.position.x;
    }

    public override void Attack()
    {
        base.Attack();
        _stateMachine.ChangeState(_attackState);
        // Returns to movement after attackTime seconds, whether or not a bomb was thrown.
        StartCoroutine(StartMovementState());
        _attacksIntervalCountdown = 0;
    }

    private IEnumerator StartMovementState()
    {
        yield return new WaitForSeconds(attackTime);
        ChangeToMovementState();
    }

    public void ThrowBomb()
    {
        // Does nothing outside the attack state, because only the attack state sets isAttacking.
        if (isAttacking)
        {
            // The fire offset is mirrored on X toward the player's side. For example, with
            // _fireOffsetX at 0.1, the offset is +0.1 when the player is to the right and -0.1
            // otherwise.
            if (transform.position.x < playerPosition.x)
            {
                _weapon.SetTargetPosition(playerPosition);
                _weapon.SetFirePosOffset((Vector2.right * _fireOffsetX + Vector2.up * _fireOffsetY));
                _weapon.Fire(_data);
            }
            else
            {
                _weapon.SetTargetPosition(playerPosition);
                _weapon.SetFirePosOffset((Vector2.left * _fireOffsetX + Vector2.up * _fireOffsetY));
                _weapon.Fire(_data);
            }
        }
    }

    public void ChangeToMovementState()
    {
        isRunning = true;
        _stateMachine.ChangeState(_movementState);
    }

    public void UpdatePlayerPosition()
    {
        currentTimer += Time.deltaTime;

        // With a 2 second interval, the sampled position can be up to about 2 seconds old.
        if (currentTimer >= updatePlayerPosition)
        {
            playerPosition = PlayerRef.GetPlayerPosition();
            currentTimer = 0;
        }
    }

    protected override bool CanAttack()
    {
        // Each call advances the countdown. With the default multiplier of 0.5 it gains 0.5 per
        // second, so it reaches 5 in 10 seconds from zero.
        _attacksIntervalCountdown += Time.deltaTime * _attackRateMultiplier;
        return !_isDead && _attacksIntervalCountdown >= 5f;
    }
}
