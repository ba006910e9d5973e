/*
 * Runs the boss's close-range knock. On entry it turns the weapon hitbox toward the player, stops
 * the boss and turns pathfinding off. If the knock weapon hits the player, it listens to the
 * player's collisions for 0.5 seconds, and any collision with something other than the boss stuns
 * the player. The boss's OnKnockFinished animation event leaves this state, not
 * OnAnimationFinished.
 */
using CalveDex.Managers;
using CalveDex.StateMachine;
using System.Collections;
using UnityEngine;

public class ChrisMarcosKnockState : IBossState
{
    private readonly ChrisMarcosBoss _chrisMarcosBoss;
    private float _stunWindowEndTime;

    public ChrisMarcosKnockState(ChrisMarcosBoss chrisMarcosBoss)
    {
        _chrisMarcosBoss = chrisMarcosBoss;
    }

    public void Enter()
    {
        Vector2 chrisMarcosPos = _chrisMarcosBoss.CenterPosition;
        Vector2 dirToPlayer = (Vector2)_chrisMarcosBoss.PlayerRef.GetPlayerPosition() - chrisMarcosPos;
        dirToPlayer = dirToPlayer.normalized;

        // Atan2 gives the angle to the player in degrees around z. For example, a player straight
        // above the boss gives 90°.
        _chrisMarcosBoss.WeaponHitboxPivot.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dirToPlayer.y, dirToPlayer.x) * Mathf.Rad2Deg);
        _chrisMarcosBoss.Rigidbody2D.velocity = Vector2.zero;

        _chrisMarcosBoss.ToggleHurtReaction(false);
        _chrisMarcosBoss.Animator.SetTrigger("knock");
        _chrisMarcosBoss.Animator.SetTrigger("attack");
        // Removed again in Exit, so each knock adds just one handler.
        _chrisMarcosBoss.KnockWeapon.PlayerHit += OnPlayerHit;
        if (_chrisMarcosBoss.AIPath != null)
        {
            _chrisMarcosBoss.AIPath.maxSpeed = 0;
            _chrisMarcosBoss.IsPathfinding = false;
        }
    }

    private void OnPlayerHit()
    {
        _chrisMarcosBoss.StartCoroutine(Co_StunPlayerIfCollideWithAny());
    }

    private IEnumerator Co_StunPlayerIfCollideWithAny()
    {
        // Stored so the collision handler can also check the window itself and unsubscribe. That
        // covers the case where the coroutine stops before it reaches its own unsubscribe.
        _stunWindowEndTime = Time.time + 0.5f;
        CharacterController.Services.CollidedWithOther += OnPlayerCollidedWithOther;

        yield return new WaitForSeconds(0.5f);

        CharacterController.Services.CollidedWithOther -= OnPlayerCollidedWithOther;
    }

    private void OnPlayerCollidedWithOther(Collision2D collision)
    {
        // Stop listening once the stun window has ended or the boss is gone
        if (_chrisMarcosBoss == null || !_chrisMarcosBoss.isActiveAndEnabled || Time.time > _stunWindowEndTime)
        {
            CharacterController.Services.CollidedWithOther -= OnPlayerCollidedWithOther;
            return;
        }

        // Ignore if collided with boss
        if (collision.gameObject.GetComponentInParent<ChrisMarcosBoss>() != null)
        {
            return;
        }

        GameplayManager.Services.ApplyStatus(StatusType.Stun);
    }

    public void Execute()
    {
        if (_chrisMarcosBoss._isDead)
        {
            return;
        }

        // Nullify movement
        var rb2d = _chrisMarcosBoss.Rigidbody2D;
        rb2d.velocity = Vector2.Lerp(rb2d.velocity, Vector2.zero, Time.deltaTime);
        _chrisMarcosBoss.UpdateFlipSpriteX();
    }

    public void Exit()
    {
        // This runs before the death check, so the hit handler is removed even when the boss dies
        // mid-knock.
        _chrisMarcosBoss.KnockWeapon.PlayerHit -= OnPlayerHit;

        if (_chrisMarcosBoss._isDead)
        {
            return;
        }

        if (_chrisMarcosBoss.AIPath != null)
        {
            _chrisMarcosBoss.AIPath.maxSpeed = _chrisMarcosBoss.finalSpeed;
            // Undoes both changes made in Enter, but only while the boss is alive.
            _chrisMarcosBoss.IsPathfinding = true;
        }
    }

    public void OnAnimationFinished()
    {
    }
}
