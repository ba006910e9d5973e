/*
 * Fires bursts of straight projectiles on a cooldown while gameplay is Playing, each one aimed at
 * the closest enemy inside a forward arc, or straight ahead when none is found. Update advances
 * the inherited cooldown only while no burst is running, picks the next wait from the double-cast
 * state and starts AttackCoroutine. AttackCoroutine shoots one projectile per HitTimer and then
 * clears _isAttacking so the cooldown resumes.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace CalveDex.Weapons
{
    public class StandardIssueWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField] private StandardIssueProjectile _standardIssueProjectilePrefab;
        
        [Header("Local Dependencies")] 
        [SerializeField] private Transform _projectileSpawnPointTransform;

        [Header("Events")]
        [SerializeField] private UnityEvent<Vector3, Quaternion> _onProjectileShot;

        private bool _isAttacking;
        /// <summary>
        /// Burst size, read in Start and refreshed after each burst, so stat changes apply from the
        /// next burst on.
        /// </summary>
        private float _projectileCount;
        
        private bool _isDoubleCast;
        /// <summary>
        /// _isDoubleCast asks for a HitTimer cooldown after the next burst; _doubleCastActive marks
        /// that burst so it cannot roll again.
        /// </summary>
        private bool _doubleCastActive;
        
        private void Start()
        {
            _projectileCount = ProjectileCount;
            _isAttacking = false;
        }
        
        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            // The cooldown does not advance during a burst; the next recharge starts counting once
            // the burst's last wait has ended.
            if (_isAttacking)
            {
                return;
            }
            
            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown < CooldownCountdownMax) {
                return;
            }

            // Keeps the overshoot: a max of 1.5 with a countdown of 1.6 leaves 0.1.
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
            StartCoroutine(AttackCoroutine());
        }

        private IEnumerator AttackCoroutine()
        {
            int projectilesShotCount = 0;
            // Radius and delay stay fixed for the whole burst, even if stats change midway.
            float radius = Radius;
            float shootRate = HitTimer;
            _isAttacking = true;
            
            // Same effect as toggling _isDoubleCast; skipped when this burst itself came from a
            // double cast.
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
                var origin = transform.position;
                var spawnPos = _projectileSpawnPointTransform.position;
                Quaternion spawnRot;
                
                // The search is centered on the weapon, while the shot direction is measured from
                // the spawn point.
                var closestEnemy = DamageableHelper.FindClosestEnemyInCircle(origin, radius, ArcDegrees, transform.right);
                if (closestEnemy == null)
                {
                    // With no target, the shot goes along transform.right and takes the spawn
                    // point's rotation.
                    spawnRot = _projectileSpawnPointTransform.rotation;
                    StandardIssueProjectile p = Instantiate(_standardIssueProjectilePrefab, spawnPos, spawnRot);
                    p.Initialize(transform.right);
                    p.Owner = this;
                }
                else
                {
                    Vector2 shootDir = ((Vector2)(closestEnemy.CenterPosition - spawnPos)).normalized;
                    // Rotation around z comes from the direction: (0, 1) gives atan2(1, 0) = 90°,
                    // and (-1, 0) gives 180°.
                    spawnRot = Quaternion.Euler(0, 0, Mathf.Atan2(shootDir.y, shootDir.x) * Mathf.Rad2Deg);
                    StandardIssueProjectile p = Instantiate(_standardIssueProjectilePrefab, spawnPos, spawnRot);
                    p.Initialize(shootDir);
                    p.Owner = this;
                }

                projectilesShotCount++;
                _onProjectileShot.Invoke(spawnPos, spawnRot);
                // The wait follows every shot, the last one included, so a 3-shot burst with
                // HitTimer 0.2 keeps _isAttacking set for 0.6 s.
                yield return new WaitForSeconds(shootRate);
            }
            
            _projectileCount = ProjectileCount;
            _isAttacking = false;
        }

        private void OnDrawGizmosSelected()
        {
            if (Data == null) 
            {
                return;
            }
            
            var halfAngle = ArcDegrees / 2f;
            var origin = transform.position;
            var direction = transform.right * Radius;

            // Edges of the search arc: ArcDegrees 90 draws lines at ±45° from transform.right,
            // inside the circle of Radius.
            Gizmos.DrawLine(origin, origin + Quaternion.Euler(0, 0, -halfAngle) * direction);
            Gizmos.DrawLine(origin, origin + Quaternion.Euler(0, 0, halfAngle) * direction);
            Gizmos.DrawWireSphere(origin, Radius);
        }
    }
}
