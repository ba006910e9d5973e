/*
 * Moves a projectile by setting its Rigidbody2D velocity once. When the weapon is evolved, it
 * spawns an explosion each time the sibling PlayerWeapon reports it is about to damage an enemy.
 * Components are fetched in Awake, which Unity runs before OnEnable, so the event subscription
 * finds _playerWeapon already set.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    public class StandardIssueProjectile : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField] private StandardIssueProjectileExplosion _projectileExplosion;
        
        private PlayerWeapon _playerWeapon;
        private Rigidbody2D _rigidbody2D;
        private Transform _vfxTransform;
        private Vector3 _direction;

        private void Awake()
        {
            _playerWeapon = GetComponent<PlayerWeapon>();
            _rigidbody2D = GetComponent<Rigidbody2D>();
        }

        private void OnEnable() {
            _playerWeapon.BeforeEnemyDamaged += OnBeforeEnemyDamaged;
        }

        private void OnDisable()
        {
            _playerWeapon.BeforeEnemyDamaged -= OnBeforeEnemyDamaged;
        }

        public void Initialize(Vector2 shootDir)
        {
            // Speed is the direction's length times ProjectileSpeed; StandardIssueWeapon passes a
            // unit vector, so the speed equals ProjectileSpeed.
            _rigidbody2D.velocity = shootDir * ProjectileSpeed;
        }

        private void OnBeforeEnemyDamaged(Enemy enemy)
        {
            if (!IsEvolved)
            {
                return;
            }
            
            Vector3 pos = transform.position;
            var vfx = Instantiate(_projectileExplosion, pos, Quaternion.identity);
            // Pierce is passed on to set the size of the explosion's radius.
            vfx.Initialize(in pos, Pierce);
        }
    }
}
