/*
 * Fires a three-shot spread from firePoint each time its cooldown completes while the game is
 * playing. Each shot is a BurningBatBurstProjectile that receives a velocity, its owner and this
 * weapon. The position and rotation of every shot are passed to _onProjectileShot.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class BurningBatBurstWeapon : Weapon
    {
        [Header("Events")]
        [SerializeField]
        private UnityEvent<Vector3, Quaternion> _onProjectileShot;
        #region Fields
        [SerializeField]
        private BurningBatBurstProjectile _burningBatBurstProjectile;

        private bool _isAttacking;
        private float _projectileCount;

        private bool _isDoubleCast;
        private bool _doubleCastActive;
        Vector3 posZ;
        #endregion
        float leftAngle = 15f;
        float rightAngle = -15f;

        public Transform firePoint;
        void Start()
        {
            _projectileCount = ProjectileCount;
            _isAttacking = false;

        }

        void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }
            if (_isAttacking)
            {
                return;
            }

            CooldownCountdown += Time.deltaTime;

            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Subtracting the max keeps the overshoot; a pending double cast makes the next
                // wait HitTimer instead of RechargeTime.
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

        /// <summary>
        /// Also runnable from the "Force Attack" context menu. Shots leave at +15, 0 and -15
        /// degrees relative to the fire point.
        /// </summary>
        [ContextMenu("Force Attack")]
        private void Attack()
        {
            SpawnBullet(leftAngle);
            SpawnBullet(0f);
            SpawnBullet(rightAngle);
        }
        public void SpawnBullet(float angle)
        {
            posZ = new Vector3(firePoint.position.x, firePoint.position.y, firePoint.position.z);

            Quaternion rotationZ = firePoint.rotation;
            // Composes the fire point's rotation with an Euler rotation that carries the spread
            // angle on z.
            rotationZ *= Quaternion.Euler(firePoint.rotation.x, firePoint.rotation.y, angle);

            BurningBatBurstProjectile projectile = Instantiate(_burningBatBurstProjectile, posZ, rotationZ);
            // Velocity points along the projectile's local -x at ProjectileSpeed: speed 5 gives
            // magnitude 5 opposite its right. The prefab needs a Rigidbody2D.
            projectile.GetComponent<Rigidbody2D>().velocity = projectile.transform.right * -1 * ProjectileSpeed;
            projectile.Owner = this;
            // Called right after Instantiate, so the projectile holds the weapon before its first
            // Update reads firePoint.
            projectile.Initialize(this);
            _onProjectileShot.Invoke(posZ, rotationZ);
        }
    }
}
