/*
 * A dove shot by DivineDovesWeapon. It flies at a constant Rigidbody2D velocity, and every enemy
 * damaged through its PlayerWeapon is offered to the weapon for a burn. The two addons it requires
 * are added with it, and OnDestroy removes the dove from the weapon's live set.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [RequireComponent(typeof(OnTriggerAddDamageableToDamageableHandlerAddon))]
    [RequireComponent(typeof(WeaponAutoDamageOverTimeAddon))]
    [DisallowMultipleComponent]
    public class DivineDovesProjectile : Weapon
    {
        [Header("Local Dependencies")]
        [SerializeField]
        private PlayerWeapon _playerWeapon;

        private DivineDovesWeapon _divineDovesWeapon;
        private Rigidbody2D _rigidbody2D;
        private Vector3 _direction;

        private void Awake()
        {
            _rigidbody2D = GetComponent<Rigidbody2D>();
        }

        private void OnEnable()
        {
            _playerWeapon.AfterEnemyDamaged += OnAfterEnemyDamaged;
        }

        public void Initialize(DivineDovesWeapon weapon, Vector2 shootDir)
        {
            _divineDovesWeapon = weapon;
            // The weapon passes a unit vector built from cos and sin, so the resulting speed
            // equals ProjectileSpeed.
            _rigidbody2D.velocity = shootDir * ProjectileSpeed;
        }

        private void OnDisable()
        {
            _playerWeapon.AfterEnemyDamaged -= OnAfterEnemyDamaged;
        }

        private void OnAfterEnemyDamaged(Enemy enemy)
        {
            _divineDovesWeapon.TryAddBurnToEnemy(enemy);
        }

        private void OnDestroy()
        {
            _divineDovesWeapon.OnProjectileDestroyed(this);
        }

        private void OnValidate()
        {
            if (_playerWeapon == null)
            {
                _playerWeapon = GetComponent<PlayerWeapon>();
            }
        }
    }
}
