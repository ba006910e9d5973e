/*
 * Keeps a sub-projectile alive for DurationSecondary seconds, then fades its enabled sprites,
 * stops its playing particle systems and destroys it after _destroyFadeOutDuration.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace CalveDex.Weapons {
    public class MutagenicMenaceProjectileSub : Weapon {
        [Header("Settings")]
        [Tooltip("Duration of fading out when destroying self")]
        [SerializeField] private float _destroyFadeOutDuration = 0.5f;

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine, and yielding DestroySelf nests it so the
        /// fade follows the lifetime wait.
        /// </summary>
        public IEnumerator Start() {
            if (DurationSecondary > float.Epsilon) {
                yield return new WaitForSeconds(DurationSecondary);
            }

            yield return DestroySelf();
        }

        private IEnumerator DestroySelf() {
            foreach (var sr in GetComponentsInChildren<SpriteRenderer>()) {
                if (sr.enabled) {
                    sr.DOFade(0f, _destroyFadeOutDuration);
                }
            }

            foreach (var ps in GetComponentsInChildren<ParticleSystem>()) {
                if (ps.isPlaying) {
                    ps.Stop();
                }
            }

            yield return new WaitForSeconds(_destroyFadeOutDuration);

            Destroy(gameObject);
        }
    }
}
