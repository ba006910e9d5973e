/*
 * Turns a hit on an IDamageable into damage for one slot (primary, secondary or tertiary) of the
 * sibling Weapon, and raises C# and UnityEvent notifications around crits and enemy damage.
 * HitDamageable is the single entry point: it rolls the crit and computes (base + additions) ×
 * multiplier. For an Enemy it also lets the enemy dodge, builds a DamageEnemyInfo, applies the
 * damage and reports it to GameplayManager. Permanent additions and multipliers build up through
 * the Add methods and apply to every later hit.
 */
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;
#pragma warning disable IDE0090 // Expression is implicit new type
#nullable enable

namespace CalveDex.Weapons
{
    public class PlayerWeapon : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private WeaponType _weaponType;

        [Header("Events")]
        [SerializeField] private UnityEvent _onBeforeCriticalHitDealt;
        [SerializeField] private UnityEvent _onAfterCriticalHitDealt;
        [SerializeField] private UnityEvent<DamageEnemyInfo> _onBeforeEnemyDamaged;
        [SerializeField] private UnityEvent<DamageEnemyInfo> _onAfterEnemyDamaged;

        private Weapon? _weapon;
        /// <summary>
        /// Running totals fed by AddPermanentDamageAddition and AddPermanentDamageMultiplier; both
        /// start at 0.
        /// </summary>
        private float _permanentDamageAddition;
        private float _permanentDamageMultiplier;
        private SpecialAttack? _specialAttack;

        public event System.Action? BeforeCriticalHitDealt;
        public event System.Action? AfterCriticalHitDealt;
        public event System.Action<Enemy>? BeforeEnemyDamaged;
        public event System.Action<Enemy>? AfterEnemyDamaged;

        public SpecialAttack SpecialAttack { set => _specialAttack = value; }

        private void Awake()
        {
            _weapon = GetComponent<Weapon>();
        }

        public void HitDamageable(IDamageable damageable, float customDamageAddition = 0, float customDamageMultiplier = 1, Vector3? position = null, Quaternion? rotation = null)
        {
            bool isCrit = RollCrit();
            if (isCrit)
            {
                BeforeCriticalHitDealt?.Invoke();
                _onBeforeCriticalHitDealt.Invoke();
            }

            float damageMultiplier = GetDamageMultiplier(isCrit, customDamageMultiplier);
            // Example: base 10, permanent addition 2, custom addition 0, custom multiplier 1 and
            // permanent multiplier 0.2 give 12 × 1.2 = 14.4, or 12 × 2.2 = 26.4 on a crit.
            float damageAmount = (GetBaseDamageAmount() + GetDamageAddition(customDamageAddition)) * damageMultiplier;

            if (damageable is Enemy enemy)
            {
                enemy.CallOnBeforeReceivingDamageFromEnemy();
                // A dodge ends the hit here, after the before-crit events have already fired but
                // before any damage or after-crit event.
                if (enemy.hasDodge)
                    return;

                // Damage from a spawned sub-weapon is credited to its Owner when one is set,
                // otherwise to this weapon.
                Weapon owningWeapon = _weapon.Owner != null ? _weapon.Owner : _weapon;

                // Position and rotation default to the enemy's own transform when the caller
                // passes none.
                DamageEnemyInfo damageEnemyInfo = new(enemy, damageAmount, position ?? enemy.transform.position, rotation ?? enemy.transform.rotation, isCrit, owningWeapon, _specialAttack);

                BeforeEnemyDamaged?.Invoke(enemy);
                _onBeforeEnemyDamaged.Invoke(damageEnemyInfo);

                damageable.TakeDamage(damageAmount, damageEnemyInfo);
                GameplayManager.Services.OnEnemyDamagedByPlayer(damageAmount, _weapon);

                AfterEnemyDamaged?.Invoke(enemy);
                _onAfterEnemyDamaged.Invoke(damageEnemyInfo);
            }
            else
            {
                // Non-enemy damageables get the bare amount with no info object and raise no enemy
                // events.
                damageable.TakeDamage(damageAmount);
            }

            if (isCrit)
            {
                AfterCriticalHitDealt?.Invoke();
                _onAfterCriticalHitDealt.Invoke();
            }
        }

        private float GetDamageAddition(float customDamageAddition)
        {
            return _permanentDamageAddition + customDamageAddition;
        }

        /// <summary>
        /// An unrecognised weapon type deals 0 base damage, so only the additions remain.
        /// </summary>
        private float GetBaseDamageAmount() => _weaponType switch
        {
            WeaponType.Primary => _weapon!.Damage,
            WeaponType.Secondary => _weapon!.DamageSecondary,
            WeaponType.Tertiary => _weapon!.DamageTertiary,
            _ => 0f
        };

        /// <summary>
        /// Random.value can return exactly 1, so a chance of 1 always crits; an unrecognised weapon
        /// type never crits.
        /// </summary>
        private bool RollCrit() => _weaponType switch
        {
            WeaponType.Primary => Random.value <= _weapon!.CritChance,
            WeaponType.Secondary => Random.value <= _weapon!.CritChanceSecondary,
            WeaponType.Tertiary => Random.value <= _weapon!.CritChanceTertiary,
            _ => false
        };

        /// <summary>
        /// A crit adds a flat +1 to the summed multipliers, so with the defaults (custom 1,
        /// permanent 0) a crit doubles the damage.
        /// </summary>
        private float GetDamageMultiplier(bool isCrit, float customDamageMultiplier) => isCrit ? (1 + customDamageMultiplier + _permanentDamageMultiplier) : (customDamageMultiplier + _permanentDamageMultiplier);

        public void AddPermanentDamageAddition(float value) => _permanentDamageAddition += value;

        public void AddPermanentDamageMultiplier(float value) => _permanentDamageMultiplier += value;
    }
}
