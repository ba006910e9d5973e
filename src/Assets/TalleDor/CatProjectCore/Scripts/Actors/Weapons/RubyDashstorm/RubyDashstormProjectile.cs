/*
 * Drives one Ruby Dashstorm projectile through a chain of dashes and impacts, using a coroutine
 * started from Start. The weapon first calls one Initialize overload: with a target enemy for a
 * homing first dash, or with a direction when no enemy was found. Each pass moves the projectile,
 * then spawns a RubyDashstormExplosion that damages the damageables gathered through the
 * IDamageableHandler methods. Later passes ask the weapon for a fresh untargeted enemy within
 * Radius. When the bounces run out or no target is left, the projectile clears the weapon's
 * IsAttacking flag, destroys itself and unregisters from the weapon.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class RubyDashstormProjectile : Weapon, IDamageableHandler
    {
        [Header("Asset Dependencies")]
        [SerializeField]
        private RubyDashstormExplosion _rubyDashStormExplosion;

        [SerializeField]
        [Header("Local Dependencies")]
        private Transform _vfxTransform;

        [SerializeField]
        private SpriteRenderer _sprRenderer;

        [SerializeField]
        [Header("Events")]
        private UnityEvent _onStart;

        [SerializeField]
        private UnityEvent _onEnemyHit;

        /// <summary>
        /// Filled and emptied by callers of AddDamageable, RemoveDamageable and ClearAll, and
        /// passed as the same list to each explosion.
        /// </summary>
        private readonly List<IDamageable> _damageables = new List<IDamageable>();

        private RubyDashstormWeapon _rubyDashStormWeapon;
        /// <summary>
        /// Counts completed dashes; 0 marks the first dash, which deals full damage and uses the
        /// undoubled travel time.
        /// </summary>
        private int _bouncesCount;
        private Vector2 _startingDirection;
        private Vector2 _currentDirection;
        public Enemy TargetEnemy { get; private set; }

        public void Initialize(RubyDashstormWeapon rubyDashStormWeapon, Enemy targetEnemy)
        {
            _rubyDashStormWeapon = rubyDashStormWeapon;
            TargetEnemy = targetEnemy;
        }
        public void Initialize(RubyDashstormWeapon rubyDashStormWeapon, Vector2 startingDirection)
        {
            _rubyDashStormWeapon = rubyDashStormWeapon;
            _startingDirection = startingDirection;
        }

        #region Unity

        private IEnumerator Start()
        {

            _onStart?.Invoke();
            var radius = Radius;
            var projectileSpeed = ProjectileSpeed;

            // Runs at most ProjectileBounceCount + 1 passes. When the count reaches the bounce
            // limit, the pass ends at a random point instead; with a limit of 0 this happens on
            // the first pass, so even an initial target is not chased.
            while (_bouncesCount <= ProjectileBounceCount)
            {
                if (_bouncesCount == ProjectileBounceCount)
                {
                    yield return MoveToRandomTargetPosition();
                    HitEnemies();
                    break;
                }

                if (_bouncesCount > 0)
                {
                    // The target from Initialize is used on the first pass. Later passes replace
                    // it, possibly with null, which ends the chain in the else branch.
                    SetTargetEnemy(_rubyDashStormWeapon.FindTargetEnemy(this, radius));
                }

                if (TargetEnemy != null)
                {
                    Vector2 dir = transform.position;
                    float distance = ((Vector2)TargetEnemy.CenterPosition - dir).magnitude;
                    // Travel time grows with the square of distance: distance 4, speed 8 and
                    // radius 2 give 0.5 × 2 = 1 second, doubled to 2 after the first bounce.
                    float duration = (distance / projectileSpeed) * (distance / radius);
                    if (_bouncesCount > 0)
                    {
                        duration *= 2f;
                    }
                    yield return MoveToTargetEnemy(TargetEnemy, duration);
                    HitEnemies();
                }
                else
                {
                    if (_bouncesCount == 0)
                    {
                        // A first dash with no enemy travels Radius along _startingDirection,
                        // which stays zero if the enemy overload of Initialize was used.
                        yield return MoveToTargetPosition(transform.position + (Vector3)_startingDirection * radius);
                        HitEnemies();
                        break;
                    }
                    yield return MoveToRandomTargetPosition();
                    HitEnemies();
                    break;
                }
                _bouncesCount++;
            }
            // Each projectile clears the flag as it finishes, so with several projectiles the
            // weapon's cooldown resumes when the first one ends.
            _rubyDashStormWeapon.IsAttacking = false;
            Destroy(gameObject);
        }

        private void Update()
        {
            _currentDirection = transform.position;
        }

        #endregion

        #region Methods

        private IEnumerator MoveToRandomTargetPosition()
        {
            // A uniform angle in [0, 2π) gives a point RadiusSecondary away in a random direction.
            float randomRadian = UnityEngine.Random.value * Mathf.PI * 2;
            Vector2 randomRadialDirection = new Vector2(Mathf.Cos(randomRadian), Mathf.Sin(randomRadian));
            var position = (Vector2)transform.position + (randomRadialDirection * RadiusSecondary);
            // Returns the inner enumerator unchanged; the caller's yield runs it as a nested
            // coroutine.
            return MoveToTargetPosition(position);
        }

        private IEnumerator MoveToTargetEnemy(
            Enemy targetEnemy,
            float duration)
        {
            Vector3 startPos = transform.position;
            float timer = 0f;
            while (timer < duration)
            {
                var alpha = timer / duration;
                // Lerps toward the enemy's current CenterPosition each frame, so the dash follows
                // a moving enemy; the loop stops once the timer reaches the duration.
                transform.position = Vector3.Lerp(startPos, targetEnemy.CenterPosition, alpha);
                yield return null;
                timer += Time.deltaTime;
            }
        }

        private IEnumerator MoveToTargetPosition(Vector3 endPosition)
        {
            var direction = (Vector2)(endPosition - transform.position);
            float magnitude = direction.magnitude;
            // Example: 3 units at ProjectileSpeed 6 take 0.5 seconds, or 1 second once a bounce
            // has happened.
            float duration = magnitude / ProjectileSpeed;
            if (_bouncesCount > 0)
            {
                duration *= 2f;
            }

            Vector3 startPos = transform.position;
            float timer = 0f;
            while (timer < duration)
            {
                var alpha = timer / duration;
                transform.position = Vector3.Lerp(startPos, endPosition, alpha);
                yield return null;
                timer += Time.deltaTime;
            }
        }

        private void HitEnemies()
        {
            RubyDashstormExplosion rubyDashStormExplosion = Instantiate(_rubyDashStormExplosion, transform.position, Quaternion.identity);
            rubyDashStormExplosion.Owner = Owner;
            // Full damage on the first hit, then half damage on every bounce after it.
            rubyDashStormExplosion.Shoot(_bouncesCount == 0 ? 1f : 0.5f, TargetEnemy, _damageables);
            // Exceptions thrown by _onEnemyHit listeners are discarded, so the bounce loop carries
            // on.
            try
            {
                _onEnemyHit?.Invoke();
            }
            catch{

            }
        }

        private void SetTargetEnemy(Enemy targetEnemy)
        {
            TargetEnemy = targetEnemy;
        }

        public void AddDamageable(IDamageable enemy)
        {
            _damageables.Add(enemy);
        }

        public void RemoveDamageable(IDamageable enemy)
        {
            _damageables.Remove(enemy);
        }

        public void ClearAll()
        {
            _damageables.Clear();
        }

        private void OnDestroy()
        {
            // Raises the weapon's ended event and removes this projectile from its set, so
            // FindTargetEnemy no longer counts this projectile's target as taken.
            _rubyDashStormWeapon._onProjectileShotEnded?.Invoke();
            _rubyDashStormWeapon.RemoveProjectile(this);
            // Detaching the VFX keeps it in the scene after this GameObject is destroyed.
            if(_vfxTransform != null)
                _vfxTransform.SetParent(null);
        }
        #endregion
    }
}
