/*
 * Fires bursts of projectiles on a cooldown while the game state is Playing. Update adds frame
 * time to the countdown, and when it reaches the maximum it picks the next interval and starts
 * AttackCoroutine. The _isAttacking flag stops Update until the burst ends. Below level 10 each
 * volley is a pair angled 15 degrees to either side of firePoint; from level 10 up to two enemies
 * in Radius get crosshairs and are shot at, with the angled pair as a fallback. A
 * landed-projectile bonus can queue a follow-up burst after HitTimer instead of RechargeTime.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static CalveDex.Managers.GameplayManager;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class AkimboWeapon : Weapon
    {
    
        [Header("Asset Dependencies")]
        [SerializeField] private AkimboProjectile _akimboProjectile;
        private bool _isAttacking;
        private float _projectileCount;
        /// <summary>
        /// _isDoubleCast requests a short follow-up interval; _doubleCastActive marks the running
        /// burst as that follow-up, so the bonus check cannot queue another one from it.
        /// </summary>
        private bool _isDoubleCast;
        private bool _doubleCastActive;
        /// <summary>
        /// Degrees added to the fire point's z rotation for the two shots of an untargeted volley.
        /// </summary>
        private float leftAngle = 15f;
        private float rightAngle = -15f;
        Vector3 posZ;
        public Transform firePoint;
        
        [Header("Events")] [SerializeField] private UnityEvent<Vector3, Quaternion> _onProjectileShot;
        public CrosshairAkimbo _crosshair;
        /// <summary>
        /// Live crosshairs for the level-10 path. SpawnCrosshair stops adding once two are present,
        /// and the list is emptied by SpawnBullet and at the end of each level-10 burst.
        /// </summary>
        public List<CrosshairAkimbo> crosshairCount;
        
         private void Start()
        {
            _projectileCount = ProjectileCount;
            _isAttacking = false;
        }
        
        private void Update()
        {
            if (Managers.GameplayManager.Services.GameState != GameplayState.Playing)
            {
                return;
            }

            if (_isAttacking)
            {
                return;
            }
            
            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown < CooldownCountdownMax)
            {
                return;
            }
            
            // Subtracting instead of zeroing keeps the overrun: with a maximum of 2 and a
            // countdown of 2.05, the next wait starts at 0.05.
            CooldownCountdown -= CooldownCountdownMax;
            
            // The maximum set here is the wait before the next burst. It counts from the end of
            // this burst, because Update pauses while attacking: HitTimer right after a bonus was
            // queued, RechargeTime otherwise.
            if(_isDoubleCast)
            {
                CooldownCountdownMax = HitTimer;
                _doubleCastActive = true;
                _isDoubleCast = false;
            } else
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
            // Each volley adds 2 to the count, so an odd total rounds up: with _projectileCount 3,
            // volleys run at counts 0 and 2 and fire 4 projectiles. Every volley, the last
            // included, is followed by a HitTimer wait.
            int projectilesShotCount = 0;
            float shootRate = HitTimer;
            _isAttacking = true;
            
            // The bonus flips the pending follow-up flag only outside a follow-up burst; Update
            // reads the flag when the next cooldown completes.
            if (SuccessfullyLandedProjectileBonus() == true && _doubleCastActive == false)
            {
                if (_isDoubleCast == false)
                {
                    _isDoubleCast = true; 
                } else
                {
                    _isDoubleCast = false;
                }
            }

            if (Level < 10)
            {
                while (projectilesShotCount < _projectileCount)
                {
                    SpawnBullet(leftAngle);
                    SpawnBullet(rightAngle);
                
                    yield return new WaitForSeconds(shootRate);

                    projectilesShotCount += 2;
                }
            } else
            {
                // Built once per burst, so every volley aims from the same set of enemies.
                List<Enemy> targetEnemies = DamageableHelper.FindAllDamageableInCircleSortedByHp(transform.position, Radius)
                    .OfType<Enemy>().ToList();
                Enemy target = null;
                Enemy targetOne = null;
                while (projectilesShotCount < _projectileCount) {
                    if (targetEnemies != null)
                    {
                        if (targetEnemies.Count >= 2)
                        {
                            // Takes the last two entries in the helper's ordering. From the second
                            // volley on, the list already holds two crosshairs, so SpawnCrosshair
                            // adds none and the shots reuse the existing crosshairs' _owner.
                            target = targetEnemies[targetEnemies.Count - 1];
                            targetOne = targetEnemies[targetEnemies.Count - 2];
                            SpawnCrosshair(target);
                            SpawnCrosshair(targetOne);
                            SpawnAndShootBullet(crosshairCount[0]._owner);
                            SpawnAndShootBullet(crosshairCount[1]._owner);
                        } else if (targetEnemies.Count > 0)
                        {
                            target = targetEnemies[0];
                            SpawnCrosshair(target);
                            SpawnAndShootBullet(crosshairCount[0]._owner);
                        } else
                        {
                            // target is still null here, since the list is fixed for the burst, so
                            // no crosshair is added. The shot goes to a leftover crosshair if one
                            // exists, otherwise to the angled pair.
                            SpawnCrosshair(target);         
                            if(crosshairCount.Count > 0)
                            {
                                SpawnAndShootBullet(crosshairCount[0]._owner);
                            } else {
                                SpawnBullet(leftAngle);
                                SpawnBullet(rightAngle);
                            }
                        }
                        
                    } else
                    {
                        SpawnBullet(leftAngle);
                        SpawnBullet(rightAngle);
                    }
                    
                    yield return new WaitForSeconds(shootRate);

                    projectilesShotCount += 2;
                }
                // Clearing lets the next burst pick fresh targets.
                crosshairCount.Clear();
                targetEnemies.Clear();
            }
            
            _projectileCount = ProjectileCount;
            _isAttacking = false;
        }

        public void SpawnBullet(float angle)
        {
            posZ = new Vector3(firePoint.position.x, firePoint.position.y, firePoint.position.z);
            Quaternion newRotation = firePoint.rotation;
            // For a fire point rotated only about z, its quaternion x and y are 0, so this adds
            // angle degrees of z rotation. Velocity along the instance's right axis then tilts the
            // shot by that angle.
            newRotation *= Quaternion.Euler(firePoint.rotation.x, firePoint.rotation.y, angle);
            AkimboProjectile akimboProjectile = Instantiate(_akimboProjectile, posZ, newRotation);
            akimboProjectile.GetComponent<Rigidbody2D>().velocity = akimboProjectile.transform.right * ProjectileSpeed;
            akimboProjectile.Owner = this;
            
            _onProjectileShot.Invoke(posZ, newRotation);
            
            // Because of this clearing, a level-10 volley that fell back to this path finds no
            // crosshairs next time and may spawn new ones.
            crosshairCount.Clear();
        }
        
        private void SpawnAndShootBullet(Enemy enemy)
        {
            Vector3 spawnPosition = firePoint.position;

            // A null enemy fires nothing and raises no shot event.
            if (enemy != null)
            {
                // Calculate the direction to the enemy
                Vector2 directionToEnemy = (enemy.CenterPosition - spawnPosition).normalized;

                // Calculate the rotation to point towards the enemy
                Quaternion rotation = Quaternion.Euler(0, 0, Mathf.Atan2(directionToEnemy.y, directionToEnemy.x) * Mathf.Rad2Deg);

                // Instantiate the projectile with the calculated rotation
                AkimboProjectile akimboProjectile = Instantiate(_akimboProjectile, spawnPosition, rotation);
                akimboProjectile.Owner = this;
                akimboProjectile.GetComponent<Rigidbody2D>().velocity = akimboProjectile.transform.right * ProjectileSpeed;
                
                _onProjectileShot.Invoke(spawnPosition, rotation);
            }
        }

        public void SpawnCrosshair(Enemy enemy)
        {
            // The count check caps the list at two crosshairs, and a null enemy adds none.
            // Parenting to the enemy makes the crosshair follow it.
            if (crosshairCount.Count <= 1)
            {
                if (enemy != null)
                {
                    CrosshairAkimbo circle = Instantiate(_crosshair, enemy.transform.position, enemy.transform.rotation);
                    circle.Initialize(enemy, this);
                    circle.gameObject.transform.SetParent(enemy.transform);
                    crosshairCount.Add(circle);
                }
            }
        }
    }
}
