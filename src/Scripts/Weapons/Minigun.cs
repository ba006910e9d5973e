/*
 * Fires a burst that sweeps an arc out and back. Update waits out the cooldown during the Playing
 * state, then Attack starts AttackCoroutine. The coroutine spawns a MinigunProjectile from the
 * spawn point every 0.2 seconds while stepping the angle by 13.5 degrees, waits HitTimer, and then
 * sweeps back. _isAttacking pauses the cooldown for the whole burst. A landed-projectile bonus can
 * queue a follow-up attack whose wait is HitTimer instead of RechargeTime.
 */
using System.Collections;
using DG.Tweening;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons {
    public class Minigun : Weapon {
        [Header("Asset Dependencies")]
        [SerializeField] private MinigunProjectile _minigunProjectile;
        [SerializeField] private Transform _projectileSpawnPointTransform;

        [Header("Events")]
        [SerializeField] private UnityEvent<Vector3, Quaternion> _onProjectileShot;
        [SerializeField] private UnityEvent _onProjectileStartFiring;
        [SerializeField] private UnityEvent _onProjectileStopFiring;

        private bool _isAttacking;
        private float _projectileCount;

        /// <summary>
        /// _isDoubleCast means a follow-up attack is queued; _doubleCastActive marks the current
        /// attack as that follow-up, which stops it from queueing another.
        /// </summary>
        private bool _isDoubleCast = false;
        private bool _doubleCastActive = false;

        private void Update() {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) {
                return;
            }

            if (_isAttacking) return;

            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown < CooldownCountdownMax) {
                return;
            }
            // Subtracting rather than zeroing keeps the overshoot: with a max of 3 and a countdown
            // of 3.02, 0.02 carries toward the next wait.
            CooldownCountdown -= CooldownCountdownMax;

            // The wait chosen here applies after the attack below. In the Update path
            // _isDoubleCast is always false once this block ends, so a bonus in an attack that is
            // not a follow-up queues a new one.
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
        private void Attack() {
            _onProjectileStartFiring?.Invoke();
            StartCoroutine(AttackCoroutine());
        }

        private Vector3 posZ;

        private bool _isAttackActive = false;
        private Vector2 _originAttackPosition;

        private IEnumerator AttackCoroutine() {
            // The outward sweep starts at -45 degrees and fires while the angle is below
            // ArcDegrees / 2. With ArcDegrees 90 it fires at -45, -31.5, -18, -4.5, 9, 22.5 and
            // 36, and ends at 49.5.
            var startDegreeAngle = -45;
            float degreeAngle = startDegreeAngle;
            var attackTime = HitTimer;
            _isAttacking = true;
            _isAttackActive = true;

            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                if (!_isDoubleCast)
                    _isDoubleCast = true;
                else
                    _isDoubleCast = false;
            }

            var attackStartPause = 2f;
            while (degreeAngle < ArcDegrees / 2) {
                _onProjectileStartFiring?.Invoke();
                posZ = new Vector3(_projectileSpawnPointTransform.position.x, _projectileSpawnPointTransform.position.y, _projectileSpawnPointTransform.position.z);
                
                Quaternion rot = _projectileSpawnPointTransform.rotation;
                // Outward shots add attackStartPause (2 degrees) to the z rotation; the return
                // sweep does not.
                rot *= Quaternion.Euler(_projectileSpawnPointTransform.rotation.x, _projectileSpawnPointTransform.rotation.y, attackStartPause + degreeAngle);
                MinigunProjectile proj = Instantiate(_minigunProjectile, posZ, rot);
                proj.Initialize(proj.transform.right);
                proj.Owner = this;
                degreeAngle += 13.5f;
                _onProjectileShot?.Invoke(posZ, rot);
                yield return new WaitForSeconds(0.2f);
            }

            _onProjectileStopFiring?.Invoke();

            yield return new WaitForSeconds(attackTime);

            // The return sweep decrements before firing. From 49.5 it fires at 36 down to -45,
            // seven shots for ArcDegrees 90, and stops once the angle is no longer above -45.
            while (degreeAngle > startDegreeAngle) {
                posZ = new Vector3(_projectileSpawnPointTransform.position.x, _projectileSpawnPointTransform.position.y, _projectileSpawnPointTransform.position.z);
                Quaternion rot = _projectileSpawnPointTransform.rotation;
                degreeAngle -= 13.5f;
                rot *= Quaternion.Euler(_projectileSpawnPointTransform.rotation.x, _projectileSpawnPointTransform.rotation.y, degreeAngle);
                MinigunProjectile proj = Instantiate(_minigunProjectile, posZ, rot);
                proj.Initialize(proj.transform.right);
                proj.Owner = this;
                _onProjectileShot?.Invoke(posZ, rot);
                yield return new WaitForSeconds(0.2f);
            }

            _onProjectileStopFiring?.Invoke();
 
            _isAttackActive = false;
            _isAttacking = false;
        }

        private void OnDrawGizmosSelected() {
            if (Data == null) {
                return;
            }

            float halfArc = ArcDegrees / 2;
            Vector3 origin = transform.position;
            Vector3 direction = transform.right * Radius;

            Gizmos.DrawLine(origin, origin + (Quaternion.Euler(0, 0, -halfArc) * direction));
            Gizmos.DrawLine(origin, origin + (Quaternion.Euler(0, 0, halfArc) * direction));
            Gizmos.DrawWireSphere(origin, Radius);
        }
    }
}
