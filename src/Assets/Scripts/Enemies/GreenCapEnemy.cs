/*
 * Drives a ranged enemy that shoots horizontally at the player while keeping its distance. While
 * the game is playing, Update runs the base behavior, sets the running animation and flips the
 * sprite toward the player; a dead enemy only triggers its hurt animation. CanAttack advances an
 * attack countdown and allows an attack once the countdown reaches the cooldown and the player is
 * farther than _attackDistance. Attack resets the countdown and pauses running.
 */
using UnityEngine;
using CalveDex.Managers;

public class GreenCapEnemy : Enemy
{
    [SerializeField] private GunWeapon _gun;
    [SerializeField] private float _fireOffsetX = 0.1f;
    [SerializeField] private float _fireOffsetY;
    private float _attacksIntervalCountdown;
    [SerializeField] private float _attackRateMultiplier = 1;
    [SerializeField] private float _attackDistance;
    [SerializeField] private float _attackWaitDurationBeforeMove = 0.5f;

    protected override void OnEnable()
    {
        // A random starting countdown staggers the first shots of enemies that spawn together.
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
        StopRunning(_attackWaitDurationBeforeMove);
        _attacksIntervalCountdown = 0;
    }

    protected override bool CanAttack()
    {
        // Each call advances the countdown, so CanAttack doubles as the countdown's tick.
        _attacksIntervalCountdown += Time.deltaTime * _attackRateMultiplier;

        return !_isDead && _attacksIntervalCountdown >= Data.CalcCooldown() &&
               Vector2.Distance(transform.position, PlayerRef.GetPlayerPosition()) > _attackDistance;
    }

    public void FireGun()
    {
        // Aim is only left or right. With _fireOffsetX 0.1, _fireOffsetY 0 and the player to the
        // right, the muzzle offset is (0.1, 0).
        Vector2 aim = transform.position.x < PlayerRef.GetPlayerPosition().x ? Vector2.right : Vector2.left;

        _gun.SetAim(aim);
        _gun.SetFirePosOffset(aim * _fireOffsetX + (Vector2.up * _fireOffsetY));
        _gun.Fire(_data);
    }
}
