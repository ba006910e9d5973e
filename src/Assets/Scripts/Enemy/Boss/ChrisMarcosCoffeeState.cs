/*
 * Pauses the boss after a rapid-fire round. It makes the boss invincible, shows the
 * invulnerability indicator, and holds pathfinding speed at 0 while the coffee animation plays.
 * When the animation ends, the boss either knocks a nearby player or goes back to moving.
 */
using CalveDex.Managers;
using CalveDex.StateMachine;
using UnityEngine;

public class ChrisMarcosCoffeeState : IBossState
{
    private readonly ChrisMarcosBoss _chrisMarcosBoss;
    private readonly Animator _animator;

    public ChrisMarcosCoffeeState(ChrisMarcosBoss chrisMarcosBoss)
    {
        _chrisMarcosBoss = chrisMarcosBoss;
        _animator = _chrisMarcosBoss.Animator;
    }

    public void Enter()
    {
        _chrisMarcosBoss.ToggleInvunerabilityIndicator(true);
        // Paired with the decrement in Exit. That decrement is skipped if the boss has died, so
        // the counter stays raised after death.
        _chrisMarcosBoss.IncrementInvincibilityCounter();
        _chrisMarcosBoss.UpdateFlipSpriteX();
        _animator.Play("ChrisMarcos_Coffee");

        if (_chrisMarcosBoss.AIPath != null)
        {
            _chrisMarcosBoss.AIPath.maxSpeed = 0;
        }
    }

    public void Execute()
    {
        if (_chrisMarcosBoss._isDead)
        {
            return;
        }

        // Nullify movement
        var rb2d = _chrisMarcosBoss.Rigidbody2D;
        // Each frame removes about deltaTime of the remaining velocity, so a dash slows down
        // smoothly instead of stopping at once.
        rb2d.velocity = Vector2.Lerp(rb2d.velocity, Vector2.zero, Time.deltaTime);
    }

    public void Exit()
    {
        // This runs before the death check, so the indicator is always hidden, even when the boss
        // exits by dying.
        _chrisMarcosBoss.ToggleInvunerabilityIndicator(false);

        if (_chrisMarcosBoss._isDead)
        {
            return;
        }

        _chrisMarcosBoss.DecrementInvincibilityCounter();

        if (_chrisMarcosBoss.AIPath != null)
        {
            _chrisMarcosBoss.AIPath.maxSpeed = _chrisMarcosBoss.finalSpeed;
        }
    }

    public void OnAnimationFinished()
    {
        Vector2 chrisMarcosPos = _chrisMarcosBoss.transform.position;
        Vector2 playerPos = _chrisMarcosBoss.PlayerRef.GetPlayerPosition();
        float distanceToPlayer = Vector2.Distance(chrisMarcosPos, playerPos);

        // The player counts as close when within 0.6 units, and only while GameplayManager does
        // not report the player as invisible.
        if (distanceToPlayer < 0.6f
            && !GameplayManager.Services.IsInvisible)
        {
            _chrisMarcosBoss.SwitchToKnockState();
        }
        else
        {
            _chrisMarcosBoss.SwitchToMovementState();
        }
    }
}
