/*
 * A burn that DivineDovesWeapon places on one enemy. Initialize registers the enemy with the
 * damage-over-time addon and ties the burn's life to the enemy's death, and OnDestroy tells the
 * weapon, so the enemy can be burned again later. When the weapon is evolved, an enemy killed
 * through this burn's PlayerWeapon can spread new burns to nearby enemies, once.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class DivineDovesBurn : Weapon
    {
        [Header("Local Dependencies")]
        [SerializeField]
        private PlayerWeapon _playerWeapon;

        [SerializeField]
        [FormerlySerializedAs("_weaponDamageOverTimeAddon")]
        private WeaponAutoDamageOverTimeAddon _weaponAutoDamageOverTimeAddon;
        private DivineDovesWeapon _divineDovesWeapon;

        public Enemy TargetEnemy { get; private set; }


        private void OnEnable()
        {
            _playerWeapon.AfterEnemyDamaged += OnAfterEnemyDamaged;
        }

        public void Initialize(DivineDovesWeapon divineDovesWeapon, Enemy targetEnemy)
        {
            _divineDovesWeapon = divineDovesWeapon;
            TargetEnemy = targetEnemy;
            // Destroys the burn when its enemy dies, which in turn reports it to the weapon
            // through OnDestroy.
            TargetEnemy.OnDead.AddListener(OnEnemyDeath);
            _weaponAutoDamageOverTimeAddon.AddDamageable(targetEnemy);
            transform.position = TargetEnemy.CenterPosition;
        }

        /// <summary>
        /// Acts only when the damaged enemy is already dead and the weapon is evolved. Each Enemy
        /// within RadiusTertiary then gets a burn with probability CritChance, and the weapon skips
        /// enemies that already burn. Unsubscribing afterwards makes the spread happen at most once
        /// per burn, while the early returns keep listening.
        /// </summary>
        private void OnAfterEnemyDamaged(Enemy enemy)
        {
            if(enemy._isDead == false)
            {
                return;
            }

            if(this.IsEvolved == false)
            {
                return;
            }

            var critChance = CritChance;
            var enemiesInRange = DamageableHelper.FindAllDamageablesInCircle(transform.position, RadiusTertiary);
            foreach(var e in enemiesInRange.OfType<Enemy>())
            {
                if(Random.value <= critChance)
                {
                    _divineDovesWeapon.TryAddBurnToEnemy(e);
                }
            }

            _playerWeapon.AfterEnemyDamaged -= OnAfterEnemyDamaged;
        }

        private void OnEnemyDeath()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Disabling the burn ends it for good: the enemy leaves the damage ticks and the object is
        /// destroyed.
        /// </summary>
        private void OnDisable()
        {
            TargetEnemy.OnDead.RemoveListener(OnEnemyDeath);
            _weaponAutoDamageOverTimeAddon.RemoveDamageable(TargetEnemy);
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            // A burn that never went through Initialize has no weapon to report to.
            if (_divineDovesWeapon == null)
            {
                return;
            }
            _divineDovesWeapon.OnBurnDestroyed(this);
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
