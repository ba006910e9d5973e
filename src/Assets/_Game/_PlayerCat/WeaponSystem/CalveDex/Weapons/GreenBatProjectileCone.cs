/*
 * Shows the cone effect left behind by a GreenBatProjectile. Initialize stores the flight
 * direction before Start, and Start turns the object to face it and keeps it for
 * DurationSecondary. It then fades the enabled sprites, stops the particles and destroys the
 * object once the fade time has passed.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace CalveDex.Weapons
{
    public class GreenBatProjectileCone : Weapon
    {
        [Header("Settings")]
        [Tooltip("Duration of fading out when destroying self")]
        [SerializeField] private float _destroyFadeOutDuration = 0.5f;

        private Vector2 _direction;

        public void Initialize(in Vector2 direction)
        {
            _direction = direction;
        }

        public IEnumerator Start()
        {
            transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(_direction.y, _direction.x) * Mathf.Rad2Deg);

            // A zero duration skips the wait.
            if (DurationSecondary > float.Epsilon)
                yield return new WaitForSeconds(DurationSecondary);

            yield return DestroySelf();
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
            ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>();
            // Particles are stopped rather than cleared, so already emitted particles can finish
            // while the object waits out the fade.
            foreach (ParticleSystem ps in pss)
            {
                if (ps.isPlaying)
                {
                    ps.Stop();
                }
            }

            // Wait for the duration
            yield return new WaitForSeconds(_destroyFadeOutDuration);

            Destroy(gameObject);
        }
    }
}
