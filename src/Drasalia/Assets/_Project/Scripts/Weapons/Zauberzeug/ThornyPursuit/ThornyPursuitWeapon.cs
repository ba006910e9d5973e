/*
 * Fires a fan of thorn projectiles from firePoint and pauses its cooldown while an attack is in
 * flight. Attack sets IsAttacking, and while the flag is true Update pins the countdown to the
 * value saved at the last firing. Each projectile clears the flag in OnDestroy, so the countdown
 * resumes once the first projectile of the fan is destroyed.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class ThornyPursuitWeapon : Weapon
    {
        [Header("Events")]
        [SerializeField] private UnityEvent<Vector3, Quaternion> _onProjectileShot;

        [SerializeField] private ThornyPursuitProjectile _thornyPursuitProjectile;
        
        public Transform firePoint;

        private bool _isDoubleCast;
        private bool _doubleCastActive;

        /// <summary>
        /// Fan start angle. Each shot adds 12.8 degrees before spawning, so 5 shots sit at -19.2,
        /// -6.4, 6.4, 19.2 and 32 degrees.
        /// </summary>
        private float initialAngle = -32f;

        private float _lastCountdownTime;

        Vector3 posZ;

        private void Start()
        {
            IsAttacking = false;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            if (IsAttacking)
            {
                // Holding the countdown at the leftover from the last firing freezes the timer
                // without losing that overshoot.
                CooldownCountdown = _lastCountdownTime;
            }
            else
            {
                CooldownCountdown += Time.deltaTime;
            }

            if (CooldownCountdown < CooldownCountdownMax)
            {
                return;
            }

            CooldownCountdown -= CooldownCountdownMax;

            // Saves the remainder after subtraction; this is the value held during the attack.
            _lastCountdownTime = CooldownCountdown;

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
            IsAttacking = true;
     
            var angle = initialAngle;

            for (var i = 0; i < ProjectileCount; i++)
            {
                angle += 12.8f;
                
                SpawnBullet(angle);
            }
        }

        public void SpawnBullet(float angle)
        {
            posZ = new Vector3(firePoint.position.x, firePoint.position.y, firePoint.position.z);
            var rotation = firePoint.rotation;
            // Applies the fan angle on top of firePoint's rotation.
            rotation *= Quaternion.Euler(firePoint.rotation.x, firePoint.rotation.y, angle);
            var bullet = Instantiate(_thornyPursuitProjectile, posZ, rotation);
            
            // The velocity points opposite the bullet's local right axis at ProjectileSpeed. The
            // prefab must carry a Rigidbody2D.
            bullet.GetComponent<Rigidbody2D>().velocity = bullet.transform.right * -ProjectileSpeed;
            bullet.Owner = this;
            
            bullet.Initialize(this);
            
            _onProjectileShot.Invoke(posZ,rotation);
        }
    }
}
