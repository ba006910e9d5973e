/*
 * Fires one arcing crossbow bolt at each of the highest-HP enemies on screen on a cooldown while
 * gameplay is Playing. Update advances the inherited cooldown, picks the next wait from the
 * double-cast state and calls Attack. Attack chooses targets, spawns a StakeCrossbowProjectile at
 * the weapon for each one and raises _onProjectileShot once per volley.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class StakeCrossbowWeapon : Weapon {
        [SerializeField]
        [Header("Asset Dependencies")] 
        private StakeCrossbowProjectile _stakeCrossbowProjectilePrefab;
        
        [Header("Events")] 
        [SerializeField] private UnityEvent _onProjectileShot;

        /// <summary>
        /// A successful bonus roll sets _isDoubleCast, which turns the next cooldown into HitTimer;
        /// _doubleCastActive then blocks a new roll for that attack.
        /// </summary>
        private bool _isDoubleCast;
        private bool _doubleCastActive;
        
        private void Start()
        {
            CooldownCountdownMax = RechargeTime;
        }

        private void Update() {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            CooldownCountdown += Time.deltaTime;

            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // This branch also runs on frames where Attack finds no target, so a pending
                // double cast is used up without a volley.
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
                
                // The countdown is zeroed only when a volley fires; with no targets the attack is
                // retried every frame, and any overshoot is discarded.
                if (Attack())
                {
                    CooldownCountdown = 0;
                }
            }
        }

        [ContextMenu("Force Attack")]
        private bool Attack()
        {
            // ProjectileCount 2 plus a roll under ExtraProjectileChance allows up to 3 bolts;
            // fewer enemies on screen gives fewer bolts.
            int totalProjectiles = ProjectileCount + (RollForExtraProjectile() ? 1 : 0);
            var enemiesTargeted = new System.Collections.Generic.HashSet<Enemy>();
            
            for (int i = 0; i < totalProjectiles; i++)
            {
                // The set of enemies chosen so far is passed in; a null result ends the search
                // early.
                Enemy target = DamageableHelper.FindHighestHpEnemyInScreen(enemiesTargeted);
                if (target == null)
                {
                    break;
                }
                
                enemiesTargeted.Add(target);
            }

            if (enemiesTargeted.Count == 0)
            {
                return false;
            }
            
            // The roll happens only when a volley will fire, and is skipped for an attack made
            // under an active double cast.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }
            
            foreach (Enemy enemy in enemiesTargeted)
            {
                // Every bolt starts at the weapon and aims at the target's center as it is at this
                // moment.
                StakeCrossbowProjectile p = Instantiate(_stakeCrossbowProjectilePrefab, transform.position, Quaternion.identity);
                var targetPosition = (Vector2)enemy.CenterPosition;
                p.Initialize(targetPosition);
                p.Shoot();
                p.Owner = this;
                enemiesTargeted.Add(enemy);
            }
            
            // Raised once per volley, not once per bolt.
            _onProjectileShot?.Invoke();
            
            return true;
        }
        
        private bool RollForExtraProjectile()
        {
            return Random.value < ExtraProjectileChance;
        }
        
        private void OnDrawGizmosSelected()
        {
            if (Data == null) 
            {
                return;
            }
        
            Gizmos.DrawWireSphere(transform.position, Radius); 
        }
    }
}
