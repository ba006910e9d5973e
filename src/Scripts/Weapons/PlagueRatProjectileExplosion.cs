/*
 * Damages every damageable within RadiusSecondary once at Start, through the PlayerWeapon
 * component on the same GameObject, and then raises _onStart. Start is virtual, so a subclass can
 * override it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons {
    public class PlagueRatProjectileExplosion : Weapon {
        [Header("Events")]
        [SerializeField] protected UnityEvent _onStart;

        protected PlayerWeapon _playerWeapon;

        private void Awake() {
            _playerWeapon = GetComponent<PlayerWeapon>();
        }

        protected virtual void Start() {
            var enemiesInRange = DamageableHelper.FindAllDamageablesInCircle(transform.position, RadiusSecondary);
            foreach (var damageable in enemiesInRange) {
                _playerWeapon.HitDamageable(damageable, 0, 1, null, null);
            }

            _onStart?.Invoke();
        }

        private void OnDrawGizmosSelected() {
            if (_data == null) {
                return;
            }

            Gizmos.DrawWireSphere(transform.position, RadiusSecondary);
        }
    }
}
