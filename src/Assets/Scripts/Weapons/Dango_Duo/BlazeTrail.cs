/*
 * Fires bursts of wheel projectiles along transform.right on a repeating cooldown while gameplay
 * is Playing. Update counts cooldown only when no burst is running. At the threshold the coroutine
 * spawns ProjectileCount projectiles, HitTimer seconds apart. If SuccessfullyLandedProjectileBonus
 * returns true during a normal burst, the next threshold fires a follow-up burst, and the wait
 * after it is set to HitTimer instead of RechargeTime.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;

/// <summary>
/// Simple script which spawns projectiles per 'Projectile.Count' with an interval of 'Projectile.HitTimer'
/// <para/>
/// and a lifetime of 'Projectile.Duration'.
/// </summary>
public class BlazeTrail : Weapon
{
    [SerializeField] private BlazeTrailProjectile wheelsPrefab;

    private float _projectileSpeed;
    private float _projectileCount;
    private bool _isAttacking;
    
    // rechargeTime -> 1etk... -> 2etk -> rechargeTime
    private bool _isDoubleCast;
    /// <summary>
    /// True while the burst being fired is the follow-up one, which keeps that burst from arming
    /// another follow-up.
    /// </summary>
    private bool _doubleCastActive;

    private void Start()
    {
        _projectileSpeed = ProjectileSpeed;
        _projectileCount = ProjectileCount;

        _isAttacking = false;
    }

    private void Update()
    {
        if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) return;
        if (_isAttacking) return;

        CooldownCountdown += Time.deltaTime;

        if (CooldownCountdown >= CooldownCountdownMax)
        {
            // Subtracting instead of zeroing keeps the overshoot: a max of 2 and a countdown of
            // 2.05 leaves 0.05 toward the next cycle.
            CooldownCountdown -= CooldownCountdownMax;
            
            if (_isDoubleCast)
            {
                // Set countdown timer for the second hit.
                CooldownCountdownMax = HitTimer;
                _doubleCastActive = true;
                _isDoubleCast = false;
            }
            else
            {
                // Normal behavior
                CooldownCountdownMax = RechargeTime;
                _doubleCastActive = false;
            }
            
            Attack();
        }
    }

    [ContextMenu("Force Attack")]
    private void Attack()
    {
        StartCoroutine(AttackCoroutine());
    }

    private IEnumerator AttackCoroutine()
    {
        var projectilesShotCount = 0;
        var shootRate = HitTimer;
        _isAttacking = true;

        if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
        {
            if (!_isDoubleCast)
            {
                _isDoubleCast = true;
            }
            else
            {
                _isDoubleCast = false;
            }
        }
        
        while (projectilesShotCount < _projectileCount)
        {
            Instantiate(wheelsPrefab, transform.position, Quaternion.identity)
                .Init(_projectileSpeed, transform.right, Duration, this);

            projectilesShotCount++;
            yield return new WaitForSeconds(shootRate);
        }

        // Clearing _isAttacking lets Update resume counting the cooldown.
        _projectileCount = ProjectileCount;
        _isAttacking = false;
    }
}
