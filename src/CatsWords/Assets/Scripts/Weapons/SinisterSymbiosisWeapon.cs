/*
 * Launches curse-carrying projectiles at enemies within Radius, chosen by highest HP, on a
 * cooldown while the game is Playing, and owns what it spawns. Sets track live projectiles, live
 * curses and targeted enemies. Projectiles and curses report back through OnProjectileDestroyed
 * and OnCurseDestroyed, and RemoveTargetedEnemy takes an enemy out of the targeted set. Destroying
 * the weapon destroys every tracked projectile and curse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class SinisterSymbiosisWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField] private SinisterSymbiosisProjectile _projectilePrefab;

        [Header("Events")]
        [SerializeField] private UnityEvent _onProjectileShot;

        /// <summary>
        /// This is read again from ProjectileCount after each attack, so stat changes apply on the
        /// next one.
        /// </summary>
        private float _projectileCount;
        private bool _isDoubleCast;
        private bool _doubleCastActive;

        private readonly HashSet<SinisterSymbiosisProjectile> _activeProjectiles
            = new HashSet<SinisterSymbiosisProjectile>();

        private readonly HashSet<SinisterSymbiosisCurse> _activeCurses = new HashSet<SinisterSymbiosisCurse>();

        /// <summary>
        /// Holds enemies already given a projectile. It is passed to the target search on every
        /// shot and emptied only through RemoveTargetedEnemy.
        /// </summary>
        private readonly HashSet<Enemy> _targetedEnemies = new HashSet<Enemy>();

        private void Start()
        {
            _projectileCount = ProjectileCount;

            CooldownCountdownMax = RechargeTime;
        }

        private void Update()
        {
            if (Managers.GameplayManager.Services.GameState != Managers.GameplayManager.GameplayState.Playing)
            {
                return;
            }

            CooldownCountdown += Time.deltaTime;

            if (CooldownCountdown >= CooldownCountdownMax)
            {
                CooldownCountdown -= CooldownCountdownMax;

                // A pending double cast makes the next interval HitTimer instead of RechargeTime.
                // It also blocks re-arming until that interval's attack has run.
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
            if (SuccessfullyLandedProjectileBonus())
            {
                if (!_doubleCastActive)
                {
                    _isDoubleCast = !_isDoubleCast;
                }
            }

            for (int i = 0; i < _projectileCount; i++)
            {
                var position = transform.position;

                // Each shot searches again with the updated targeted set, so later projectiles in
                // one attack are searched with the enemies picked before them.
                Enemy enemy = DamageableHelper.FindHighestHpEnemyInCircle(position,
                    Radius,
                    _targetedEnemies);

                SinisterSymbiosisProjectile projectile
                    = Instantiate(_projectilePrefab,
                        position, Quaternion.identity);

                projectile.Owner = this;

                if (enemy != null)
                {
                    projectile.Initialize(this, enemy);
                    AddTargetedEnemy(enemy);
                }
                else
                {
                    // When no enemy is found, one projectile flies Radius units along
                    // transform.right and the loop stops. An attack therefore sends at most one
                    // untargeted projectile.
                    projectile.Initialize(this, transform.right);
                    break;
                }

                _activeProjectiles.Add(projectile);
            }

            _projectileCount = ProjectileCount;

            // Fires once per attack, not once per projectile.
            _onProjectileShot?.Invoke();
        }

        public void OnProjectileDestroyed(SinisterSymbiosisProjectile projectile)
        {
            _activeProjectiles.Remove(projectile);
        }

        public void AddCurse(SinisterSymbiosisCurse curse)
        {
            _activeCurses.Add(curse);
        }

        public void OnCurseDestroyed(SinisterSymbiosisCurse curse)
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
        /// Cleans up every projectile and curse still tracked when the weapon goes away.
        /// </summary>
        private void OnDestroy()
        {
            foreach (var projectile in _activeProjectiles)
            {
                Destroy(projectile.gameObject);
            }

            foreach (var curse in _activeCurses)
            {
                Destroy(curse.gameObject);
            }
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
