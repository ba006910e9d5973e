/*
 * A bouncing projectile that repeatedly asks its TrumpetWeapon for a target, flies to it and hits
 * it harder with each bounce. On every bounce it also damages any non-destructible damageables
 * registered through the IDamageableHandler methods. Bouncing stops at ProjectileBounceCount or
 * when no target is found. If the very first search finds nothing, the projectile drifts to a
 * random nearby point before dying. Initialize must be called right after instantiation because
 * Start reads the weapon and the bounce limit. OnDestroy reports back so the weapon can drop it
 * from its set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class TrumpetProjectile : Weapon, IDamageableHandler
    {
        [Header("Asset Dependencies")]
        [SerializeField]
        private SFXClip[] _bounceSfxClips;

        [SerializeField]
        [Header("Events")]
        private UnityEvent _onStart;

        [SerializeField]
        private UnityEvent<SFXClip> _onBounceSfx;
        
        public Enemy TargetEnemy { get; private set; }

        protected TrumpetWeapon _trumpetWeapon;
        protected PlayerWeapon _playerWeapon;
        protected int _bouncesCount;
        protected int _bouncesCountMax;

        private readonly List<IDamageable> _damageables = new List<IDamageable>();

        private void Awake()
        {
            _playerWeapon = GetComponent<PlayerWeapon>();
        }

        public void Initialize(TrumpetWeapon trumpetWeapon)
        {
            _trumpetWeapon = trumpetWeapon;
            _bouncesCountMax = ProjectileBounceCount;
        }

        private IEnumerator Start()
        {
            _onStart?.Invoke();
            while (_bouncesCount < _bouncesCountMax)
            {
                // The first search uses Radius from the launch point; later searches use
                // RadiusSecondary around the last hit.
                var radius = _bouncesCount == 0
                    ? Radius
                    : RadiusSecondary;

                // The current target is passed to IgnoreCondition, so by default the enemy just
                // hit is not chosen again straight away.
                TargetEnemy = _trumpetWeapon.FindTargetEnemy(this, radius, IgnoreCondition);

                if (TargetEnemy != null)
                {
                    yield return MoveToTargetEnemy(TargetEnemy, CalculatedDuration());
                    HitEnemy(TargetEnemy);
                    // The clip index stops at the last clip: with three clips, bounce 4 uses index
                    // 2.
                    _onBounceSfx?.Invoke(_bounceSfxClips[Mathf.Min(_bouncesCount, _bounceSfxClips.Length - 1)]);
                }
                else
                {
                    if (_bouncesCount == 0)
                    {
                        yield return MoveToRandomTargetPosition();
                    }

                    break;
                }
                
                for (var i = 0; i < _damageables.Count; i++)
                {
                    var damageable = _damageables[i];
                    // Destructible objects are skipped here; every other registered damageable is
                    // hit once per bounce.
                    if (damageable as DestructibleObject == null)
                        _playerWeapon.HitDamageable(damageable);
                }

                _bouncesCount++;
            }

            DestroySelf();
        }

        protected virtual float CalculatedDuration()
        {
            var currentPosition = (Vector2) transform.position;
            var distanceToTargetPosition = ((Vector2) TargetEnemy.CenterPosition - currentPosition).magnitude;
            // Travel time scales with distance relative to Radius: Duration 0.5, Radius 6 and
            // distance 3 give 0.25 s.
            var value = Duration * (distanceToTargetPosition / Radius);
            return value;
        }

        private IEnumerator MoveToRandomTargetPosition()
        {
            var randomValue = Random.value * Mathf.PI * 2;
            var randomS = new Vector2(Mathf.Cos(randomValue), Mathf.Sin(randomValue));
            var targetPosition2D = (Vector2) transform.position +
                                   randomS * Random.Range(0, RadiusSecondary);

            return MoveToTargetPosition(targetPosition2D);
        }

        /// <summary>
        /// Lerps toward the enemy's current centre every frame, so it follows a moving target. The
        /// timer advances after the yield, so the first frame is at t 0.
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

        private IEnumerator MoveToTargetPosition(Vector3 position)
        {
            var startPos = transform.position;
            var timer = 0f;
            while (timer < Duration)
            {
                var t = timer / Duration;
                transform.position = Vector3.Lerp(startPos, position, t);
                yield return null;
                timer += Time.deltaTime;
            }
        }

        protected virtual void HitEnemy(Enemy enemy)
        {
            if (enemy == null)
                return;
            
            // The bounce number, clamped to 0 through 5, is passed as the second argument to the
            // damage call.
            _playerWeapon.HitDamageable(enemy, Mathf.Clamp(_bouncesCount, 0, 5));
        }

        private void DestroySelf() => Destroy(gameObject);

        /// <summary>
        /// Runs however the projectile ends, including when the weapon destroys it.
        /// </summary>
        private void OnDestroy()
        {
            _trumpetWeapon.OnProjectileDestroyed(this);
        }

        private void OnDrawGizmosSelected()
        {
            if (Data == null)
                return;
            
            Gizmos.DrawWireSphere(transform.position, RadiusSecondary);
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

        /// <summary>
        /// Virtual so that subclasses can change which candidates are excluded relative to the
        /// current target.
        /// </summary>
        protected virtual bool IgnoreCondition(Enemy enemy1, Enemy enemy2) => enemy1 == enemy2;
    }
}
