/*
 * Controls a ranged enemy that keeps facing the player and attacks only when the player is farther
 * than _attackDistance. The attack timer advances by the multiplier each CanAttack call. Attack
 * triggers the animation, pauses movement and resets the timer. FireGun aims the launcher at the
 * player's position, with the fire offset mirrored to the player's side.
 */
using CalveDex.Managers;
using UnityEngine;

public class RocketThugEnemy : Enemy
{
    [SerializeField] private RocketLauncherWeapon _weapon;
    [SerializeField] private float _fireOffsetX = 0.1f;
    [SerializeField] private float _attackRateMultiplier = 1f;
    [SerializeField] private float _attackWaitDurationBeforeMove = 0.5f;
    
    private float _attacksIntervalCountdown;
    [SerializeField] private float _attackDistance;
    [SerializeField] private float _fireOffsetY;

    protected override void OnEnable()
    {
        // A random starting point staggers the first attack across spawned enemies.
        _attacksIntervalCountdown = Random.Range(0, _data.CalcCooldown());
        base.OnEnable();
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
        var isRunning = !IsIdle;
        Animator.SetBool("isRunning", isRunning);
        
        // When the player shares the same x, the previous facing is kept.
        if (PlayerRef.GetPlayerPosition().x > transform.position.x)
            SpriteRenderer.flipX = true;
        else if (PlayerRef.GetPlayerPosition().x < transform.position.x)
            SpriteRenderer.flipX = false;
    }
    
    public override void Attack()
    {
        base.Attack();
        Animator.SetTrigger("attack");
        StopRunning(_attackWaitDurationBeforeMove);
        _attacksIntervalCountdown = 0;
    }
    
    protected override bool CanAttack()
    {
        // The multiplier rescales the cooldown: a cooldown of 2 with a multiplier of 0.5 takes 4
        // seconds.
        _attacksIntervalCountdown += Time.deltaTime * _attackRateMultiplier;

        // Attacks only beyond _attackDistance, so the enemy fires from range.
        return !_isDead && _attacksIntervalCountdown >= Data.CalcCooldown() && Vector2.Distance(transform.position, PlayerRef.GetPlayerPosition()) > _attackDistance;
    }
    
    public void FireGun()
    {
        var playerPosition = PlayerRef.GetPlayerPosition();
        var dirToPlayer = transform.position.x < playerPosition.x ? Vector2.right : Vector2.left;

        _weapon.SetTargetPosition(playerPosition);
        // Horizontal offset mirrors by side: fireOffsetX 0.1 and fireOffsetY 0.2 with the player
        // on the left give (-0.1, 0.2).
        _weapon.SetFirePosOffset( dirToPlayer * _fireOffsetX + Vector2.up * _fireOffsetY);
        _weapon.Fire(_data);
    }
}
