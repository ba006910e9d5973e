/*
 * Melee enemy that attacks within 0.3 units of the player, no more often than its data's cooldown,
 * and only in the Playing state. Update drives the running animation and faces the sprite toward
 * its destination target. Attack resets the countdown that CanAttack advances each frame.
 */
using UnityEngine;
using CalveDex.Services.Game;
using CalveDex.Managers;

public class Abe : Enemy
{
    float _attacksIntervalCountdown;
    [SerializeField]
    float _attacksInterval;

    bool isRunning = true;
    protected override void OnEnable()
    {
        // A random starting count staggers first attacks; with a cooldown of 2, an Abe starting at
        // 1.4 can attack after 0.6 seconds.
        _attacksIntervalCountdown = Random.Range(0, _data.CalcCooldown());
        base.OnEnable();
    }

    protected override void Update()
    {
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) return;
        if (_isDead)
        {
            Animator.SetTrigger("takeDamage");
            return;
        }
        base.Update();
        Animator.SetBool("isRunning", isRunning);
        if (DestinationSetter.target.position.x > transform.position.x)
        {
            SpriteRenderer.flipX = true;
        }
        else
        {
            SpriteRenderer.flipX = false;
        }
    }

    public override void Attack()
    {
        base.Attack();
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) return;
        Animator.SetTrigger("attack");
        StopRunning(1);
        _attacksIntervalCountdown = 0;
    }

    protected override bool CanAttack()
    {
        _attacksIntervalCountdown += Time.deltaTime;

        if (_isDead) return false;

        if (GameplayManager.Services.IsInvisible) return false;

        if (Vector2.Distance(transform.position, PlayerRef.GetPlayerPosition()) >= .3f) return false;

        var cooldown = Data.CalcCooldown();
        if (_attacksIntervalCountdown < cooldown) return false;

        return true;
    }
}
