/*
 * On its first frame, the explosion spawned where a GreenBatProjectile lands hits every damageable
 * within RadiusSecondary once, through the PlayerWeapon on the same object. It stays for Duration,
 * then fades its enabled sprites and destroys itself.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace CalveDex.Weapons
{
    public class GreenBatProjectileExplosion : Weapon
    {
        [SerializeField]
        [Tooltip("Duration of fading out when destroying self")]
        private float _destroyFadeOutDuration = 0.4f;

        private PlayerWeapon _playerWeapon;

        private void Awake()
        {
            _playerWeapon = GetComponent<PlayerWeapon>();
        }

        private IEnumerator Start()
        {
            // Hit all enemies in explosion
            foreach (IDamageable damageable in DamageableHelper.FindAllDamageablesInCircle(transform.position, RadiusSecondary))
            {
                // Hits happen once per explosion; anything entering the radius later is not hit.
                _playerWeapon.HitDamageable(damageable);
            }

            // Wait for the duration
            if (Duration > float.Epsilon)
                yield return new WaitForSeconds(Duration);

            // DestroySelf runs as its own coroutine, so Start ends here while the fade continues.
            StartCoroutine(DestroySelf());
        }

        private IEnumerator DestroySelf()
        {
            // Fade children out
            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                SpriteRenderer sr = renderers[i];
                if (!sr.enabled) continue;
                sr.DOFade(0f, _destroyFadeOutDuration);
            }

            // Wait for the duration
            yield return new WaitForSeconds(_destroyFadeOutDuration);

            Destroy(gameObject);
        }

        private void OnDrawGizmosSelected()
        {
            if (_data == null) return;
            // Shows the explosion radius used in Start.
            Gizmos.DrawWireSphere(transform.position, RadiusSecondary);
        }
    }
}
