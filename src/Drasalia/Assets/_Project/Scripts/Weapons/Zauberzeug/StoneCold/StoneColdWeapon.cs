/*
 * Fires stone projectiles on a timer while the game is in the Playing state. Update adds frame
 * time to the inherited countdown and calls Attack once the countdown reaches the current maximum.
 * Attack may set a double-cast flag, and Update reads that flag at the next firing to make the
 * following wait HitTimer instead of RechargeTime. Each loop pass in Attack fires two shots half a
 * turn apart, spread over an arc around the transform's Z rotation.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class StoneColdWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField] private StoneColdStoneProjectile stoneProjectilePrefab;

        [Header("Settings")]
        [SerializeField, Min(0)] private float _projectileSpawnFromCenterRadius = 0.1f;

        [Header("Events")]
        [SerializeField, Tooltip("Only called once.")] private UnityEvent _onAttack;
        [SerializeField, Tooltip("Called for each projectile.")] private UnityEvent<Vector3, Quaternion> _onProjectileShot;

        /// <summary>
        /// Set by Attack when the landed-projectile bonus holds. Update consumes it at the next
        /// firing to shorten the wait that follows.
        /// </summary>
        private bool _isDoubleCast;
        /// <summary>
        /// True during the attack that follows a shortened wait, so Attack skips the toggle. With
        /// the bonus holding, the waits alternate between RechargeTime and HitTimer.
        /// </summary>
        private bool _doubleCastActive;

        private void Start()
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

            if (CooldownCountdown < CooldownCountdownMax)
            {
                return;
            }

            // Subtracting instead of zeroing keeps the overshoot, so a 0.1 s carry from a long
            // frame shortens the next wait by 0.1 s.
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

            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }
            
            var centerPos = transform.position;
            float frontAngleZ = transform.eulerAngles.z;

            for (var i = 0; i < projectileCount; i++)
            {
                // t spreads the shots over 0 to 1. Max(1, ...) avoids a division by zero for a
                // single projectile, which then gets t = 0 and flies at -arcDegrees.
                var t = i / (float)Mathf.Max(1, projectileCount - 1);

                // The local function reads frontAngleZ and t when it is called, so the second call
                // in a pass sees the 180-degree turn but the same t.
                void Fire()
                {
                    var currentAngle = frontAngleZ + Mathf.Lerp(-arcDegrees, arcDegrees, t);
                    var currentAngleRad = currentAngle * Mathf.Deg2Rad;
                    var rotation = Quaternion.Euler(0f, 0f, currentAngle);
                    Vector2 direction = new Vector2(Mathf.Cos(currentAngleRad), Mathf.Sin(currentAngleRad));
                    // The spawn point sits _projectileSpawnFromCenterRadius units out along the
                    // firing direction.
                    var projectileOrigin = centerPos + (Vector3)(direction * _projectileSpawnFromCenterRadius);
                
                    var projectile = Instantiate(stoneProjectilePrefab, projectileOrigin, rotation);
                    projectile.Initialize(direction);
                    projectile.Owner = this;
                
                    _onProjectileShot.Invoke(projectileOrigin, rotation);
                }

                Fire();

                // Advances i so that each pass fires two shots. Example with 4 projectiles and arc
                // a: the angles are front−a, front+180−a, then, with t = 2/3, front+180+a/3 and
                // front+360+a/3.
                if (++i < projectileCount)
                {
                    frontAngleZ += 180f;
                    Fire();
                }
            }

            _onAttack?.Invoke();
        }
    }
}
