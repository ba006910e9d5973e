/*
 * Runs the boss's shooting rounds. Each entry counts one round, and every
 * ShotsUntilRapidFirePhase-th round is a rapid-fire round of several shotgun blasts followed by a
 * slug. Animation events call FireGun through the boss, and a shared counter decides which shot
 * each call fires. When the animation ends, a rapid-fire round leads to the coffee state, and any
 * other round leads to knocking a close player or to moving again. Exit looks ahead one round so
 * the boss charges the player just before a rapid-fire round.
 */
using CalveDex.Managers;
using CalveDex.StateMachine;
using UnityEngine;

public class ChrisMarcosFiringState : IBossState
{
    private readonly ChrisMarcosBoss _chrisMarcosBoss;
    private readonly ShotgunWeapon _shotgunWeapon;
    private readonly GunWeapon _slugGunWeapon;
    private readonly Animator _animator;

    /// <summary>
    /// Counts every entry since the state was built, not just the current phase. Enter and Exit use
    /// it with modulo to pick out the rapid-fire rounds.
    /// </summary>
    private int _enteredFireStateCounter;
    /// <summary>
    /// Counts FireGun calls in the current round. Enter resets it to 0.
    /// </summary>
    private int _shotsFiredThisTimeCounter;
    private int _shotsFiredUntilSwitchState;
    private bool _shouldShootSlugAtEnd;

    private static readonly int ANIMATOR_FIRING = Animator.StringToHash("firing");
    private static readonly int ANIMATOR_ATTACK = Animator.StringToHash("attack");

    public ChrisMarcosFiringState(ChrisMarcosBoss chrisMarcosBoss)
    {
        _chrisMarcosBoss = chrisMarcosBoss;
        _shotgunWeapon = _chrisMarcosBoss.Shotgun;
        _slugGunWeapon = _chrisMarcosBoss.SlugGun;
        _animator = _chrisMarcosBoss.Animator;
        _enteredFireStateCounter = 0;
    }

    public void Enter()
    {
        _shotsFiredThisTimeCounter = 0;
        ++_enteredFireStateCounter;
        // With ShotsUntilRapidFirePhase 3, entries 3, 6 and 9 give rapid-fire rounds, and every
        // other entry fires a single shot.
        if (_enteredFireStateCounter % _chrisMarcosBoss.ShotsUntilRapidFirePhase == 0)
        {
            _shotsFiredUntilSwitchState = _chrisMarcosBoss.RapidFirePhaseFireCount;
            _shouldShootSlugAtEnd = true;
        }
        else
        {
            _shotsFiredUntilSwitchState = 1;
            _shouldShootSlugAtEnd = false;
        }

        _chrisMarcosBoss.ToggleHurtReaction(false);
        // Both triggers are set on entry. The firing animation then drives the FireGun calls and
        // the final OnAnimationFinished.
        _animator.SetTrigger(ANIMATOR_FIRING);
        _animator.SetTrigger(ANIMATOR_ATTACK);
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
        rb2d.velocity = Vector2.Lerp(rb2d.velocity, Vector2.zero, Time.deltaTime);
    }

    public void Exit()
    {
        if (_chrisMarcosBoss._isDead)
        {
            return;
        }

        // Checks whether the next entry will be a rapid-fire round. After entry 2 with the default
        // 3, (2+1) % 3 == 0, so the boss runs toward the player before round 3. After any other
        // round it moves away.
        if (((_enteredFireStateCounter) + 1) % _chrisMarcosBoss.ShotsUntilRapidFirePhase == 0)
        {
            _chrisMarcosBoss.SetIsMovingTowardsPlayer(true);
        }
        else
        {
            _chrisMarcosBoss.SetIsMovingTowardsPlayer(false);
        }

        if (_chrisMarcosBoss.AIPath != null)
        {
            _chrisMarcosBoss.AIPath.maxSpeed = _chrisMarcosBoss.finalSpeed;
        }
    }


    public void FireGun()
    {
        // In a rapid-fire round with count 3, calls 1 to 3 each fire a shotgun blast and call 4
        // fires the slug. A normal round fires on call 1 only. Later calls fire nothing but still
        // raise the counter.
        if (_shotsFiredThisTimeCounter < _shotsFiredUntilSwitchState)
        {
            FireShotgun();

            // In "rapid fire" phase restart the firing animation for each shot
            if (_shouldShootSlugAtEnd)
            {
                // Restarts the firing clip from frame 0 and turns the sprite to face the player,
                // so each blast replays the animation and its fire event.
                _animator.Play("ChrisMarcos_Firing", 0, 0);
                _chrisMarcosBoss.UpdateFlipSpriteX();
            }
        }

        // Shoot a slug if on "rapid fire" phase
        else if (_shouldShootSlugAtEnd)
        {
            FireSlugGun();
        }

        _shotsFiredThisTimeCounter++;
    }

    private void FireShotgun()
    {
        Vector2 chrisMarcosPos = _chrisMarcosBoss.CenterPosition;
        Vector2 dirToPlayer = (Vector2)_chrisMarcosBoss.PlayerRef.GetPlayerPosition() - chrisMarcosPos;
        dirToPlayer = dirToPlayer.normalized;

        _shotgunWeapon.SetAim(dirToPlayer);
        // The fire point is pushed FireOffsetX along the aim and FireOffsetY straight up from the
        // weapon's position.
        _shotgunWeapon.SetFirePosOffset(dirToPlayer * _chrisMarcosBoss.FireOffsetX + Vector2.up * _chrisMarcosBoss.FireOffsetY);

        _shotgunWeapon.Fire(_shotgunWeapon.Data.Damage);
    }

    private void FireSlugGun()
    {
        Vector2 chrisMarcosPos = _chrisMarcosBoss.CenterPosition;
        Vector2 dirToPlayer = (Vector2)_chrisMarcosBoss.PlayerRef.GetPlayerPosition() - chrisMarcosPos;
        dirToPlayer = dirToPlayer.normalized;

        _slugGunWeapon.SetAim(dirToPlayer);
        _slugGunWeapon.SetFirePosOffset(dirToPlayer * _chrisMarcosBoss.FireOffsetX + Vector2.up * _chrisMarcosBoss.FireOffsetY);

        // The slug deals twice the shotgun's damage from data, not the slug gun's own data.
        _slugGunWeapon.Fire(_shotgunWeapon.Data.Damage * 2);
    }

    public void OnAnimationFinished()
    {
        if (_shouldShootSlugAtEnd)
        {
            // A rapid-fire round always ends in the coffee pause and skips the distance check.
            _chrisMarcosBoss.SwitchToCoffeeState();
            return;
        }

        Vector2 chrisMarcosPos = _chrisMarcosBoss.transform.position;
        Vector2 playerPos = _chrisMarcosBoss.PlayerRef.GetPlayerPosition();
        float distanceToPlayer = Vector2.Distance(chrisMarcosPos, playerPos);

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
