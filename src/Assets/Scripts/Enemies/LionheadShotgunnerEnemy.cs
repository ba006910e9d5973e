/*
 * Drives a shotgun enemy that fires at the player from close range. While the game is playing,
 * Update runs the base behavior, sets the running animation and flips the sprite toward the
 * player. CanAttack ticks an attack countdown at _attackRateMultiplier speed and allows an attack
 * once the countdown reaches the cooldown with the player nearer than _attackDistance. Attack
 * resets the countdown and pauses running for one second.
 */
using UnityEngine;
using CalveDex.Managers;

public class LionheadShotgunnerEnemy : Enemy
{
    [SerializeField] private ShotgunWeapon _shotgun;
    private float _attacksIntervalCountdown;
    [SerializeField] private float _attacksInterval;
    [SerializeField] private float _attackRateMultiplier = 0.5f;
    [SerializeField] private float _attackDistance;

    protected override void OnEnable()
    {
        _attacksIntervalCountdown = Random.Range(0, _data.CalcCooldown());
        base.OnEnable();
    }

    protected override void Update()
    {
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
        {
            return;
        }

        if (_isDead)
        {
            Animator.SetTrigger("takeDamage");
            return;
        }

        base.Update();

        bool isRunning = !IsIdle;
        Animator.SetBool("isRunning", isRunning);

        if (PlayerRef.GetPlayerPosition().x > transform.position.x)
        {
            SpriteRenderer.flipX = true;
        }
        else if (PlayerRef.GetPlayerPosition().x < transform.position.x)
        {
            SpriteRenderer.flipX = false;
        }
    }

    public override void Attack()
    {
        base.Attack();

        Animator.SetTrigger("attack");
        StopRunning(1);
        _attacksIntervalCountdown = 0;
    }

    protected override bool CanAttack()
    {
        // At the default multiplier of 0.5, a cooldown of 2 seconds takes 4 seconds of calls to
        // reach.
        _attacksIntervalCountdown += Time.deltaTime * _attackRateMultiplier;
        return !_isDead && _attacksIntervalCountdown >= Data.CalcCooldown() &&
            Vector2.Distance(transform.position, PlayerRef.GetPlayerPosition()) < _attackDistance;
    }

    public void FireShotgun()
    {
        // The aim runs from the enemy's center to the player and is normalized; if the two points
        // coincide, Normalize gives a zero vector.
        Vector2 aim = (Vector2)PlayerRef.GetPlayerPosition() - (Vector2)CenterPosition;
        aim.Normalize();

        _shotgun.SetAim(aim);
        _shotgun.SetFirePosOffset(aim * 0.1f);
        _shotgun.Fire(_data);
    }
}
