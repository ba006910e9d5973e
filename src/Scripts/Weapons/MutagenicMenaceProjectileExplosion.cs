/*
 * Deals one burst of damage and then fades away. Start hits every damageable within
 * RadiusSecondary once, through the PlayerWeapon component on the same GameObject, and waits
 * Duration when it is positive. DestroySelf then fades each enabled SpriteRenderer over
 * _destroyFadeOutDuration and destroys the object after that fade.
 */
using System.Collections;
using DG.Tweening;
using CalveDex.Managers;
using UnityEngine;

namespace CalveDex.Weapons {
    public class MutagenicMenaceProjectileExplosion : Weapon {
        [Tooltip("Duration of fading out when destroying self")]
        [SerializeField] private float _destroyFadeOutDuration = 0.4f;

        private PlayerWeapon _playerWeapon;

        private void Awake() {
            // A PlayerWeapon must sit on this GameObject, because Start calls it without a null
            // check.
            _playerWeapon = GetComponent<PlayerWeapon>();
        }

        private IEnumerator Start() {
            var enemiesInRange = DamageableHelper.FindAllDamageablesInCircle(transform.position, RadiusSecondary);
            foreach (var damageable in enemiesInRange) {
                _playerWeapon.HitDamageable(damageable, 0, 1, null, null);
            }
            // A zero or tiny Duration skips the wait, so the fade starts in the same frame.
            if (Duration > float.Epsilon) {
                yield return new WaitForSeconds(Duration);
            }
            StartCoroutine(DestroySelf());
        }

        private IEnumerator DestroySelf() {
            foreach (var sr in GetComponentsInChildren<SpriteRenderer>()) {
                if (sr.enabled) {
                    sr.DOFade(0f, _destroyFadeOutDuration);
                }
            }

            yield return new WaitForSeconds(_destroyFadeOutDuration);

            Destroy(gameObject);
        }

        private void OnDrawGizmosSelected() {
            if (_data == null) {
                return;
            }

            Gizmos.DrawWireSphere(transform.position, RadiusSecondary);
        }
    }
}
