/*
 * Fires a fan of dove projectiles on a repeating cooldown while gameplay is Playing, and owns the
 * burns the doves leave on enemies. Update counts time, picks RechargeTime or the short HitTimer
 * follow-up wait, and calls Attack. Doves and burns report back through TryAddBurnToEnemy,
 * OnProjectileDestroyed and OnBurnDestroyed, which keep two sets of live objects. Each enemy has
 * at most one burn, and destroying the weapon destroys everything in both sets.
 */
using CalveDex.Managers;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class DivineDovesWeapon : Weapon
    {
        /// <summary>
        /// Live objects are tracked so that OnDestroy can remove them and TryAddBurnToEnemy can
        /// check for an existing burn.
        /// </summary>
        private readonly HashSet<DivineDovesProjectile> _activeProjectiles = new HashSet<DivineDovesProjectile>();
        private readonly HashSet<DivineDovesBurn> _activeBurns = new HashSet<DivineDovesBurn>();

        [Header("Asset Dependencies")]
        [SerializeField]
        private DivineDovesProjectile _projectilePrefab;

        [SerializeField]
        private DivineDovesBurn _burnPrefab;

        [Header("Settings")]
        [Min(0)]
        [SerializeField]
        private float _projectileSpawnFromCenterRadius = 0.1f;

        [Header("Events")]
        [Tooltip("Only called once.")]
        [SerializeField]
        private UnityEvent _onAttack;

        [Tooltip("Called for each projectile.")]
        [SerializeField]
        private UnityEvent<Vector3, Quaternion> _onProjectileShot;
        private bool _isDoubleCast;
        private bool _doubleCastActive;

        private void Start()
        {
            CooldownCountdownMax = RechargeTime;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) { return; }
            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown < CooldownCountdownMax) { return; }
            // The overshoot carries into the next cycle.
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

        [ContextMenu("Force Attack")]
        private void Attack()
        {
            var projectileCount = ProjectileCount;
            var arcDegrees = ArcDegrees;
            // When the bonus check passes outside a follow-up, the flag toggles. The next cooldown
            // completion then sets the wait to HitTimer, giving one quick extra attack.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }
            var center = transform.position;
            var baseAngleDeg = transform.eulerAngles.z;

            for (var i = 0; i < projectileCount; ++i)
            {
                // Spreads the shots evenly over Lerp(-ArcDegrees, ArcDegrees) around the weapon's
                // z rotation, so the whole fan spans twice ArcDegrees. Example: 3 doves with
                // ArcDegrees 30 and a base of 0 fly at -30, 0 and 30, and a single dove uses 0.5
                // and flies straight along the base angle.
                var projectileT = projectileCount > 1 ? (float)i / (projectileCount - 1) : 0.5f;
                var totalAngle = baseAngleDeg + Mathf.Lerp(-arcDegrees, arcDegrees, projectileT);
                var angleRad = totalAngle * Mathf.Deg2Rad;

                var projectileDir = new Vector2(Mathf.Cos(angleRad), Mathf.Sin(angleRad));
                var spawnPosition = center + (Vector3)(projectileDir * _projectileSpawnFromCenterRadius);
                var spawnRotation = Quaternion.Euler(0, 0, totalAngle);

                var divineDovesProjectile = Instantiate(_projectilePrefab, spawnPosition, spawnRotation);
                divineDovesProjectile.Initialize(this, projectileDir);
                divineDovesProjectile.Owner = this;
                _activeProjectiles.Add(divineDovesProjectile);
                _onProjectileShot.Invoke(spawnPosition, spawnRotation);
            }

            _onAttack?.Invoke();
        }

        public void OnProjectileDestroyed(DivineDovesProjectile projectile)
        {
            _activeProjectiles.Remove(projectile);
        }

        public void TryAddBurnToEnemy(Enemy enemy)
        {
            // A scan of the live burns keeps one burn per enemy. The new burn is parented to the
            // enemy's transform, so it moves with the enemy.
            var alreadyHasBurn = _activeBurns.Any(b => b.TargetEnemy == enemy);
            if(alreadyHasBurn)
            {
                return;
            }
            var divineDovesBurn = Instantiate(_burnPrefab, enemy.CenterPosition, Quaternion.identity, enemy.transform);
            divineDovesBurn.Initialize(this, enemy);
            divineDovesBurn.Owner = this;
            _activeBurns.Add(divineDovesBurn);
        }

        public void OnBurnDestroyed(DivineDovesBurn burn)
        {
            _activeBurns.Remove(burn);
        }

        private void OnDestroy()
        {
            // Iterates snapshots, because each destroyed object reports back later through
            // OnProjectileDestroyed or OnBurnDestroyed.
            var activeProjectiles = _activeProjectiles.ToList();
            foreach (var projectile in activeProjectiles)
            {
                Destroy(projectile.gameObject);
            }
            var activeBurns = _activeBurns.ToList();
            foreach (var burn in activeBurns)
            {
                Destroy(burn.gameObject);
            }
        }
    }
}
