/*
 * Drives one bouncing tome projectile as a coroutine. It flies to an enemy and spawns an explosion
 * there, then asks the weapon for another enemy near its new position, for up to
 * ProjectileBounceCount bounces. Targets are shared with the owning DevouringTomeWeapon, which
 * skips any enemy a live projectile already targets; Initialize has to run before the first frame,
 * and OnDestroy hands the projectile back through RemoveProjectile. When no enemy is found, it
 * moves to a point in a set or random direction, explodes once and destroys itself. Each explosion
 * may also roll the chance that shortens the weapon's next cooldown.
 */
using CalveDex.Managers;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class DevouringTomeProjectile : Weapon
    {
        [Header("Settings")]
        [Range(0, 1)]
        [SerializeField]
        private float _onHitSlayerChance = 0.15f;

        [Header("Asset Dependencies")]
        [SerializeField]
        private DevouringTomeProjectileExplosion _projectileExplosionPrefab;

        [Header("Local Dependencies")]
        [SerializeField]
        private Transform _vfxTransform;

        [Header("Events")]
        [SerializeField]
        private UnityEvent _onEnemyHit;
        private DevouringTomeWeapon _weapon;
        /// <summary>
        /// Counts completed stops. Start loops while it is at most ProjectileBounceCount, so the
        /// projectile stops at most ProjectileBounceCount + 1 times, and the movement helpers read
        /// it to double their duration after the first stop.
        /// </summary>
        private int _bouncesCount;
        /// <summary>
        /// Used only when no enemy was found at launch, and scaled by Radius to give the first stop
        /// point.
        /// </summary>
        private Vector2 _startingDirection;

        public Enemy TargetEnemy { get; private set; }
        public void Initialize(DevouringTomeWeapon soccerBallWeapon, Enemy targetEnemy)
        {
            _weapon = soccerBallWeapon;
            TargetEnemy = targetEnemy;
        }

        public void Initialize(DevouringTomeWeapon soccerBallWeapon, Vector2 startingDirection)
        {
            _weapon = soccerBallWeapon;
            _startingDirection = startingDirection;
        }

        /// <summary>
        /// Unity runs this as a coroutine. The first pass uses the TargetEnemy set by Initialize,
        /// and later passes search again from the current position. The enemy just hit is left out
        /// of that search because it is still this projectile's own TargetEnemy.
        /// </summary>
        private IEnumerator Start()
        {
            var radius = Radius;
            var projectileSpeed = ProjectileSpeed;
            while (_bouncesCount <= ProjectileBounceCount)
            {
                if (_bouncesCount == ProjectileBounceCount)
                {
                    // last target, move in random direction then finish
                    yield return MoveToRandomTargetPosition();
                    HitEnemies();
                    break;
                }

                if (_bouncesCount > 0)
                {
                    SetTargetEnemy(_weapon.FindTargetEnemy(this, radius));
                }

                if (TargetEnemy != null)
                {
                    // there are other enemy to hit
                    var startPos = (Vector2)transform.position;
                    var targetPos = (Vector2)TargetEnemy.CenterPosition;
                    var distance = (targetPos - startPos).magnitude;
                    // Example: a distance of 4, speed 8 and radius 2 give (4/8)*(4/2) = 1 second,
                    // so far targets take more than proportionally longer. A zero distance gives
                    // zero, and the hit happens at once.
                    var duration = (distance / projectileSpeed) * (distance / radius); // scale it a bit based on distance
                    if (_bouncesCount > 0)
                    {
                        duration *= 2; // after first hit, it takes twice longer to move
                    }

                    yield return MoveToTargetEnemy(TargetEnemy, duration);
                    HitEnemies();
                }
                else
                {
                    if (_bouncesCount == 0)
                    {
                        yield return MoveToTargetPosition(transform.position + (Vector3)_startingDirection * radius);
                        HitEnemies();
                        break;
                    }
                    else
                    {
                        yield return MoveToRandomTargetPosition();
                        HitEnemies();
                        break;
                    }
                }
                _bouncesCount++;
            }
            // No more targets :( clean it up
            Destroy(gameObject);
        }

        /// <summary>
        /// Picks a point RadiusSecondary away in a uniformly random direction and returns the
        /// straight-line move to it.
        /// </summary>
        private IEnumerator MoveToRandomTargetPosition()
        {
            float angle = Random.value * Mathf.PI * 2f;
            Vector2 dir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            Vector2 radialRandomPosition = (Vector2)base.transform.position + dir * RadiusSecondary;
            return MoveToTargetPosition(radialRandomPosition);
        }

        /// <summary>
        /// Lerps toward the enemy's CenterPosition, read again each frame, so it follows a moving
        /// enemy. The loop ends without snapping to the end point, leaving the projectile at the
        /// last interpolated position.
        /// </summary>
        private IEnumerator MoveToTargetEnemy(Enemy targetEnemy, float duration)
        {
            var startPos = transform.position;
            var timer = 0f;
            while (timer < duration)
            {
                var t = timer / duration;
                transform.position = Vector3.Lerp(startPos, targetEnemy.CenterPosition, t);
                yield return null;
                timer += Time.deltaTime;
            }
        }

        private IEnumerator MoveToTargetPosition(Vector3 endPosition)
        {
            var startPos = transform.position;
            var distance = (Vector2)(endPosition - startPos); // for correct calculations on diagonals
            var duration = distance.magnitude / ProjectileSpeed;
            var timer = 0f;
            if (_bouncesCount > 0)
            {
                duration *= 2; // after first hit, it takes twice longer to move
            }

            while (timer < duration)
            {
                var t = timer / duration;
                transform.position = Vector3.Lerp(startPos, endPosition, t);
                yield return null;
                timer += Time.deltaTime;
            }
        }

        /// <summary>
        /// Spawns an explosion at the current position with a multiplier of 1, so each stop damages
        /// everything in the explosion's radius and not only the target.
        /// </summary>
        private void HitEnemies()
        {
            var bookExplosion = Instantiate(_projectileExplosionPrefab, transform.position, Quaternion.identity);
            bookExplosion.Owner = this.Owner;
            bookExplosion.Shoot(1f);
            if (RollAdditionalEffect())
            {
                _weapon.ApplyAdditionalEffect();
            }
            // Listener exceptions are swallowed so that they can't stop the coroutine before it
            // moves on.
            try { _onEnemyHit?.Invoke(); } catch { }
        }

        private bool RollAdditionalEffect()
        {
            return Random.value < _onHitSlayerChance;
        }

        private void SetTargetEnemy(Enemy targetEnemy)
        {
            TargetEnemy = targetEnemy;
        }

        private void OnDestroy()
        {
            // Leaving the weapon's set lets other projectiles target this projectile's last enemy
            // again.
            _weapon.RemoveProjectile(this);
            if (_vfxTransform != null)
            {
                _vfxTransform.SetParent(null);
            }
        }
    }
}
