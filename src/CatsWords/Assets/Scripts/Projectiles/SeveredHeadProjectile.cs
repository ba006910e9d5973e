/*
 * Moves a projectile in a straight line by setting its Rigidbody2D velocity once, either toward a
 * damageable or along a given direction, and mirrors its head sprite to match. One of the
 * Initialize overloads must run right after instantiation, before Start, because Start reads the
 * target or facing flag they store.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class SeveredHeadProjectile : Weapon
    {
        [Header("Local Dependencies")]
        [SerializeField] private Rigidbody2D _rigidbody2D;

        [Header("Events")]
        [SerializeField] private UnityEvent _onStart;
        [SerializeField] private UnityEvent _onDestroy;

        [SerializeField] private SpriteRenderer _headSr;

        private IDamageable _damageable;

        private int _enemiesHitCounter;
        private bool _isFacingLeft;
        private Vector2 _direction;

        public void Initialize(IDamageable damageable)
        {
            _damageable = damageable;
            // The direction is taken once from the target's center at launch and normalized. This
            // keeps the speed at ProjectileSpeed, and the head does not follow a target that
            // moves.
            _direction = ((Vector2)(damageable.CenterPosition - transform.position)).normalized;
            _rigidbody2D.velocity = _direction * ProjectileSpeed;
        }

        public void Initialize(Vector2 direction, bool value)
        {
            // The direction is used as given, so its length scales the speed.
            _direction = direction;
            _isFacingLeft = value;
            _rigidbody2D.velocity = _direction * ProjectileSpeed;
        }

        private void Start()
        {
            _onStart?.Invoke();

            if (_damageable != null)
            {
                DetectEnemyDirection();
            }
            else
            {
                _headSr.flipX = _isFacingLeft;
            }
        }

        private void DetectEnemyDirection()
        {
            Vector3 dir = _damageable.CenterPosition - transform.position;
            // The sprite is flipped when the target is level with the projectile or to its right.
            _headSr.flipX = dir.x >= 0f;
        }

        private void OnDestroy()
        {
            _onDestroy?.Invoke();
        }

        private void OnValidate()
        {
            if (_rigidbody2D == null)
            {
                _rigidbody2D = GetComponent<Rigidbody2D>();
            }
        }
    }
}
