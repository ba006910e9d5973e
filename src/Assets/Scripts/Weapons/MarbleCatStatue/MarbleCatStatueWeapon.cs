/*
 * Makes instant strikes on a cooldown while the game state is Playing. On each tick it looks for
 * the closest enemy within Radius, or else a random damageable, spawns a MarbleCatStatueProjectile
 * at that target's centre facing away from the weapon, and triggers its hit right away. The attack
 * event fires on every tick, with or without a target. A successful-landing bonus can set up a
 * double cast, which shortens the next interval to HitTimer.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class MarbleCatStatueWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField]
        private MarbleCatStatueProjectile _marbleCatStatueProjectilePrefab;

        [Header("Events")]
        [SerializeField]
        private UnityEvent<Vector3, Quaternion> _onAttack;
        
        /// <summary>
        /// Set by Attack when the landing bonus applies, and used by Update on the following tick.
        /// </summary>
        private bool _isDoubleCast;
        /// <summary>
        /// True for the attack that is itself the quick second hit, which keeps that attack from
        /// arming another double cast.
        /// </summary>
        private bool _doubleCastActive;
        
        private void Awake()
        {
            CooldownCountdownMax = RechargeTime;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }
            
            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Keeps the overshoot so that ticks do not drift: a maximum of 1 s and a countdown
                // of 1.04 s leave 0.04 s.
                CooldownCountdown -= CooldownCountdownMax;
                
                // Trace: on tick A the bonus sets _isDoubleCast. On tick B, after RechargeTime,
                // the next wait becomes HitTimer and _doubleCastActive blocks a new toggle. On
                // tick C, HitTimer later, RechargeTime returns and the bonus may arm again, so
                // bonus attacks come in pairs.
                if (_isDoubleCast)
                {
                    CooldownCountdownMax = HitTimer;
                    _doubleCastActive = true;
                    _isDoubleCast = false;
                }
                else
                {
                    CooldownCountdownMax = RechargeTime;
                    _doubleCastActive = false;
                }
                Attack();
            }        
        }

        private void Attack()
        {
            // Toggled rather than set, so a second bonus on a tick before the pending double cast
            // is used would cancel it.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }
            
            var position = transform.position;
            var rotation = transform.rotation;
            // Both searches run on every attack; the random damageable is only used when no enemy
            // is in range.
            var closestEnemy = DamageableHelper.FindClosestEnemyInCircle(position, Radius);
            var closestDamageable = DamageableHelper.FindRandomDamageableInCircle(position, Radius);
            if (closestEnemy != null)
            {
                var targetPosition = closestEnemy.CenterPosition;
                // The projectile faces from the weapon toward the target, e.g. a target straight
                // above gives an angle of 90 degrees.
                var direction = (targetPosition - position).normalized;
                var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                rotation = Quaternion.Euler(0, 0, angle);
                // Spawned at the target itself, not at the weapon, because the hit lands instantly
                // with no flight.
                var projectile = Instantiate(_marbleCatStatueProjectilePrefab, targetPosition, rotation);
                projectile.Initialize(this, closestEnemy);
                projectile.Owner = this;
                projectile.Attack();
            }
            else if (closestDamageable != null)
            {
                var targetPosition = closestDamageable.CenterPosition;
                var direction = (targetPosition - position).normalized;
                var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                rotation = Quaternion.Euler(0, 0, angle);
                var projectile = Instantiate(_marbleCatStatueProjectilePrefab, targetPosition, rotation);
                projectile.Initialize(this, (DestructibleObject)closestDamageable);
                projectile.Owner = this;
                projectile.Attack();
            }
            // rotation is the aim angle when a target was found, and the weapon's own rotation
            // otherwise.
            _onAttack?.Invoke(position, rotation);
        }
        
        private void OnDrawGizmosSelected()
        {
            if (Data == null)
            {
                return;
            }
            // Draws the targeting radius from the weapon data when the object is selected.
            Gizmos.DrawWireSphere(transform.position, Data.Radius);
        }
    }
}
