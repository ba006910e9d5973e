using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NoxCodex
{
    /// <summary>
    /// The toxic haze a challenge room shows over itself while its toxic haze modifier is on: haze sprites and particles.
    /// When the modifier ends, the particles stop, the sprites fade away and the haze goes.
    /// </summary>
    public class ToxicHazeVisuals : MonoBehaviour
    {
        [SerializeField]
        private List<SpriteRenderer> _hazeRenderers = new List<SpriteRenderer>();

        [SerializeField]
        private List<ParticleSystem> _hazeParticleSystems = new List<ParticleSystem>();

        [SerializeField]
        [Min(0f)]
        [Tooltip("How long the haze takes to clear before it goes, in seconds")]
        private float _fadeOutDuration = 1f;

        /// <summary>
        /// Clears the haze, then destroys its GameObject.
        /// </summary>
        public void DestroyGameObject()
        {
            foreach (ParticleSystem particleSystem in _hazeParticleSystems)
            {
                particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }

            StartCoroutine(Co_FadeOutAndDestroy());
        }

        private IEnumerator Co_FadeOutAndDestroy()
        {
            float[] startAlphas = new float[_hazeRenderers.Count];
            for (int i = 0; i < _hazeRenderers.Count; i++)
            {
                startAlphas[i] = _hazeRenderers[i].color.a;
            }

            for (float t = 0f; t < _fadeOutDuration; t += Time.deltaTime)
            {
                SetAlphas(startAlphas, 1f - t / _fadeOutDuration);
                yield return null;
            }

            SetAlphas(startAlphas, 0f);
            Destroy(gameObject);
        }

        private void SetAlphas(float[] startAlphas, float fade)
        {
            for (int i = 0; i < _hazeRenderers.Count; i++)
            {
                Color color = _hazeRenderers[i].color;
                color.a = startAlphas[i] * fade;
                _hazeRenderers[i].color = color;
            }
        }
    }
}
