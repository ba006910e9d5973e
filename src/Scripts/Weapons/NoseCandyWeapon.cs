/*
 * Fires a fan of straight projectiles on a cooldown. Start caches ProjectileCount, ArcDegrees and
 * Radius, and Update waits out the cooldown during the Playing state and picks an aim direction.
 * Attack spreads _projectileCount shots evenly across the arc, spawning each a short distance out
 * along its own direction. The cached values are re-read after every attack.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons {
    [DisallowMultipleComponent]
    public class NoseCandyWeapon : Weapon {
        [Header("Asset Dependencies")]
        [SerializeField] private NoseCandyProjectile _projectilePrefab;

        [Header("Events")]
        [Tooltip("Called only once.")]
        [SerializeField] private UnityEvent _onAttack;
        [Tooltip("Called for each projectile.")]
        [SerializeField] private UnityEvent<Vector3, Quaternion> _onProjectileShot;

        [Header("Settings")]
        [SerializeField] private float _projectileSpawnFromCenterRadius = 0.1f;

        private bool _isAttacking;
        private bool _isDoubleCast = false;
        private bool _doubleCastActive = false;

        private int _projectileCount;
        private float _arcDegrees;
        private float _radius;

        private void Start() {
            _isAttacking = false;
            CooldownCountdownMax = RechargeTime;

            _projectileCount = ProjectileCount;
            _arcDegrees = ArcDegrees;
            _radius = Radius;
        }

        private void Update() {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) {
                return;
            }
            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown < CooldownCountdownMax) {
                return;
            }
            // Resetting to zero drops any time past the threshold.
            CooldownCountdown = 0;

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
            
            // The weapon aims at the closest enemy within _radius only at level 10; otherwise, or
            // when no enemy is found, it fires along transform.right.
            if (Level == 10) {
                var enemiesInRange = DamageableHelper.FindClosestEnemyInCircle(transform.position, _radius);
                if (enemiesInRange) {
                    var dir = (Vector2)(enemiesInRange.CenterPosition - transform.position);
                    var randomUnitDir = dir.normalized;
                    Attack(randomUnitDir);
                } else {
                    Attack(transform.right);
                }
            }
            else {
                Attack(transform.right);
            }
        }

        [ContextMenu("Force Attack")]
        private void Attack(Vector2 direction) {
            // In the Update path _isDoubleCast is false here, so a bonus outside a follow-up
            // attack queues one for the next cooldown, which then lasts HitTimer.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }
            
            _onAttack?.Invoke();

            // center the shots if there are more than one by splitting the opening arc
            // of firing into a number of subarcs.
            var halfArc = _arcDegrees / 2;
            for (var i = 0; i < _projectileCount; i++) {
                // t spreads the shots from -halfArc to +halfArc. With 3 shots and ArcDegrees 30
                // the angles are -15, 0 and 15; a single shot gets t 0.5 and flies straight along
                // direction.
                float t = _projectileCount <= 1 ? 0.5f : i / (float)(_projectileCount - 1);
                var origin = transform.position;
                var randomUnitDir = Quaternion.Euler(0, 0, Mathf.Lerp(-halfArc, halfArc, t)) * direction;
                // Each shot spawns _projectileSpawnFromCenterRadius out along its own direction,
                // so the shots start on a small circle around the weapon rather than at its
                // center.
                var offsetAmount = randomUnitDir * _projectileSpawnFromCenterRadius;
                var newPos = origin + (Vector3)offsetAmount;
                Quaternion rot = Quaternion.identity;
                var candy = Instantiate(_projectilePrefab, newPos, rot);
                candy.Initialize(randomUnitDir);
                candy.Owner = this;
                _onProjectileShot.Invoke(newPos, rot);
            }

            _projectileCount = ProjectileCount;
            _arcDegrees = ArcDegrees;
            _radius = Radius;
        }
    }
}
