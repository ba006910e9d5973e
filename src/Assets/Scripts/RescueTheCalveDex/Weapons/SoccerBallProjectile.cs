/*
 * Flies one soccer ball after SoccerBallWeapon spawns it. Start runs as a coroutine: it flies to
 * an enemy, spawns a damaging explosion, then asks the weapon for a fresh target and repeats until
 * the bounce budget is spent. One Initialize overload must run right after Instantiate, before
 * Start on the next frame, to supply the weapon and either a target or a fallback direction.
 * _bouncesCount drives every step: after the first hit it doubles flight times and halves the
 * damage multiplier. On destroy the ball leaves the weapon's registry, so its target can be picked
 * again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class SoccerBallProjectile : Weapon
    {
        [SerializeField, Header("Asset Dependencies")]
        private SoccerBallProjectileExplosion _soccerBallProjectileExplosionPrefab;
        
        [Header("Local Dependencies")]
        [SerializeField] private Transform _vfxTransform;
        
        [Header("Events")]
        [SerializeField] private UnityEvent _onStart;
        [SerializeField] private UnityEvent _onEnemyHit;
        
        private SoccerBallWeapon _soccerBallWeapon;
        private int _bouncesCount;
        private Vector2 _startingDirection;
        
        /// <summary>
        /// Read by SoccerBallWeapon.FindTargetEnemy so no two live balls chase the same enemy,
        /// including this ball's own last target when it bounces.
        /// </summary>
        public Enemy TargetEnemy { get; private set; }

        public void Initialize(SoccerBallWeapon soccerBallWeapon, Enemy targetEnemy)
        {
            _soccerBallWeapon = soccerBallWeapon;
            TargetEnemy = targetEnemy;
        }

        public void Initialize(SoccerBallWeapon soccerBallWeapon, Vector2 startingDirection)
        {
            _soccerBallWeapon = soccerBallWeapon;
            _startingDirection = startingDirection;
        }

        private IEnumerator Start()
        {
            _onStart?.Invoke();
            // Read once, so stat changes mid-flight don't affect this ball.
            var radius = Radius;
            var projectileSpeed = ProjectileSpeed;
            // With ProjectileBounceCount 2 and targets always found, passes 0 and 1 fly to enemies
            // and pass 2 makes the final random hop, giving three explosions. With a count of 0
            // the first pass already takes the final branch, so the initial target isn't flown to.
            while (_bouncesCount <= ProjectileBounceCount)
            {
                if (_bouncesCount == ProjectileBounceCount)
                {
                    yield return MoveToRandomTargetPosition();
                    HitEnemies();
                    break;
                }

                // The first target comes from Initialize; later passes search around the ball's
                // current position.
                if (_bouncesCount > 0)
                    SetTargetEnemy(_soccerBallWeapon.FindTargetEnemy(this, radius));

                //  Hit enemy target
                if (TargetEnemy != null)
                {
                    //  Move to said target
                    var startPos = (Vector2)transform.position;
                    var magnitude = ((Vector2)TargetEnemy.CenterPosition - startPos).magnitude;
                    // Time grows with the square of distance: distance 4, speed 8 and radius 4
                    // give 4/8 × 4/4 = 0.5 s, while distance 2 gives 0.125 s.
                    var duration = magnitude / projectileSpeed * (magnitude / radius);
                    if (_bouncesCount > 0)
                        duration *= 2;
                    yield return MoveToTargetEnemy(TargetEnemy, duration);
                    
                    //  Do damage
                    HitEnemies();   
                }
                else
                {
                    // No target on the first pass means Initialize gave a direction instead, so
                    // the ball travels one Radius that way and explodes once.
                    if (_bouncesCount == 0)
                    {
                        //  Fly off in starting direction
                        yield return MoveToTargetPosition(transform.position + (Vector3)_startingDirection * radius);
                        HitEnemies();
                        break;
                    }
                    else
                    {
                        //  Bounce off to random position
                        yield return MoveToRandomTargetPosition();
                        HitEnemies();
                        break;
                    }
                }
                _bouncesCount++;
            }
            Destroy(gameObject);
        }

        private IEnumerator MoveToRandomTargetPosition()
        {
            var angle = Random.value * Mathf.PI * 2;
            var randomNormalizedDirection = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            var targetPosition = (Vector2)transform.position + randomNormalizedDirection * RadiusSecondary;
            return MoveToTargetPosition(targetPosition);
        }

        /// <summary>
        /// Re-reads the enemy's CenterPosition every frame, so the ball homes on a moving target.
        /// The loop ends without a final snap, so the ball stops at the last interpolated point.
        /// </summary>
        private IEnumerator MoveToTargetEnemy(Enemy targetEnemy, float duration)
        {
            var startPos = transform.position;
            var timer = 0f;
            while (timer < duration)
            {
                var timeNormalized = timer / duration;
                transform.position = Vector3.Lerp(startPos, targetEnemy.CenterPosition, timeNormalized);
                yield return null;
                timer += Time.deltaTime;
            }
        }

        /// <summary>
        /// Duration is distance over ProjectileSpeed, doubled after the first bounce, like the
        /// enemy flights.
        /// </summary>
        private IEnumerator MoveToTargetPosition(Vector3 endPosition)
        {
            var startPos = transform.position;
            var positionDifference = (Vector2)endPosition - (Vector2)startPos;
            var distance = positionDifference.magnitude;
            var duration = distance / ProjectileSpeed;
            var timer = 0f;
            if (_bouncesCount > 0)
                duration *= 2f;
            
            while (timer < duration)
            {
                var timeNormalized = timer / duration;
                transform.position = Vector3.Lerp(startPos, endPosition, timeNormalized);
                yield return null;
                timer += Time.deltaTime;
            }
        }

        private void HitEnemies()
        {
            var soccerBallProjectileExplosion = Instantiate(
                _soccerBallProjectileExplosionPrefab,
                transform.position,
                Quaternion.identity);
            soccerBallProjectileExplosion.Owner = Owner;
            // Multiplier 1 for the first hit and 0.5 for every hit after a bounce.
            soccerBallProjectileExplosion.Shoot(_bouncesCount == 0 ? 1 : .5f);
            // Any exception from a listener is swallowed, so the flight coroutine keeps running.
            try
            {
                _onEnemyHit?.Invoke();
            }
            catch { }
        }

        private void SetTargetEnemy(Enemy targetEnemy)
        {
            TargetEnemy = targetEnemy;
        }

        /// <summary>
        /// Unparents the VFX so it isn't destroyed along with the ball.
        /// </summary>
        private void OnDestroy()
        {
            _soccerBallWeapon.RemoveProjectile(this);
            if (_vfxTransform != null)
            {
                _vfxTransform.SetParent(null);
            }
        }
    }
}
