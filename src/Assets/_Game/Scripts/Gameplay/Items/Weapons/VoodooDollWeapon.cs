/*
 * Fires voodoo dolls on a cooldown at enemies found by DamageableHelper within Radius, and keeps
 * sets of live projectiles, live curses and enemies already targeted. Update counts the cooldown
 * in the Playing state, chooses HitTimer or RechargeTime as the next wait from the double-cast
 * flags, and calls Attack. Projectiles and curses report back through OnProjectileDestroyed,
 * AddCurse and OnCurseDestroyed. Destroying the weapon destroys whatever is still tracked.
 */
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class VoodooDollWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField]
        private VoodooDollProjectile _voodooDollProjectilePrefab;

        [Header("Events")]
        [SerializeField]
        private UnityEvent _onProjectileShot;

        private readonly HashSet<VoodooDollProjectile> _activeProjectiles = new HashSet<VoodooDollProjectile>();
        private readonly HashSet<VoodooDollCurse> _activeCurses = new HashSet<VoodooDollCurse>();
        /// <summary>
        /// Passed to every target search and grown within a volley, so each later search in the
        /// same volley sees the earlier picks; an enemy leaves this set only through
        /// RemoveTargetedEnemy.
        /// </summary>
        private readonly HashSet<Enemy> _targetedEnemies = new HashSet<Enemy>();

        /// <summary>
        /// Float copy of ProjectileCount, refreshed after each volley so changes to the stat apply
        /// to the next one.
        /// </summary>
        private float _projectileCount;
        
        private bool _isDoubleCast;
        private bool _doubleCastActive;

        private void Start()
        {
            _projectileCount = ProjectileCount;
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
                CooldownCountdown -= CooldownCountdownMax;
                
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

        [ContextMenu("Force Attack")]
        private void Attack()
        {
            // A normal attack with a passing bonus check toggles the queue, and Update turns it
            // into a HitTimer wait. Force Attack can call this outside Update, so a second call
            // before Update consumes the queue toggles it back off.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }
            
            // Example: a count of 3 with two free enemies in range fires two targeted dolls and
            // then one along transform.right; the break ends the volley there, so each volley
            // fires at most one untargeted doll.
            for (var i = 0; i < _projectileCount; i++)
            {
                var origin = transform.position;
                var target = DamageableHelper.FindHighestHpEnemyInCircle(origin, Radius, _targetedEnemies);
                
                var projectile = Instantiate(_voodooDollProjectilePrefab, origin, Quaternion.identity);
                projectile.Owner = this;
                if (target != null)
                {
                    projectile.Initialize(this, target);
                    AddTargetedEnemy(target);
                }
                else
                {
                    projectile.Initialize(this, transform.right);
                    break;
                }
                _activeProjectiles.Add(projectile);
            }
            _projectileCount = ProjectileCount;
            _onProjectileShot?.Invoke();
        }
        
        public void ReduceLifeTimerOfAllCurses(float value)
        {
            foreach (var curse in _activeCurses)
            {
                curse.ReduceLifeTimer(value);
            }
        }

        public void OnProjectileDestroyed(VoodooDollProjectile projectile)
        {
            _activeProjectiles.Remove(projectile);
        }
        
        public void AddCurse(VoodooDollCurse curse)
        {
            _activeCurses.Add(curse);
        }
        
        public void OnCurseDestroyed(VoodooDollCurse curse)
        {
            _activeCurses.Remove(curse);
        }

        private void AddTargetedEnemy(Enemy enemy)
        {
            _targetedEnemies.Add(enemy);
        }
        
        public void RemoveTargetedEnemy(Enemy enemy)
        {
            _targetedEnemies.Remove(enemy);
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so projectiles that call
        /// OnProjectileDestroyed do not change the sets during these loops.
        /// </summary>
        private void OnDestroy()
        {
            foreach (var projectile in _activeProjectiles)
            {
                Destroy(projectile.gameObject);
            }
            
            foreach (var activeCurse in _activeCurses)
            {
                Destroy(activeCurse.gameObject);
            }
        }

        private void OnDrawGizmosSelected()
        {
            if (Data == null)
            {
                return;
            }
        
            // Shows the circle used for the target search.
            Gizmos.DrawWireSphere(transform.position, Radius);
        }
    }
}
