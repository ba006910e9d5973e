/*
 * Fades a sprite in and out with a dissolve shader. Each instance copies the dissolve material in
 * Awake, and on every enable it animates _DissolveAmount from 1 to 0 over one second. It then
 * swaps to the lit default material and sets doneFadingIn. RemoveFill cancels any fade in, puts
 * the dissolve copy back and animates the amount from 0 to 1. DefaultExecutionOrder(-10) makes its
 * Awake and OnEnable run before those of scripts on the default order.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [DefaultExecutionOrder(-10)]
    public class SpritesDissolve : MonoBehaviour
    {
        [SerializeField]
        Material _dissolveMaterial;
        [SerializeField]
        Material _litDefault;

        SpriteRenderer _spriteRenderer;
        /// <summary>
        /// A per-instance copy, so setting the dissolve amount does not change other sprites that
        /// share the material asset.
        /// </summary>
        Material myDissolveInst;

        static readonly float dissolveDuration = 1f;
        static readonly int dissolveAmountProperty = Shader.PropertyToID("_DissolveAmount");
        [HideInInspector]
        public bool doneFadingIn = false;

        private void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            myDissolveInst = new Material(_dissolveMaterial);
            _spriteRenderer.material = myDissolveInst;
            _spriteRenderer.enabled = true;
        }

        private void OnEnable()
        {
            doneFadingIn = false;
            StartCoroutine(FillRoutine(dissolveDuration));
        }

        public void RemoveFill()
        {
            doneFadingIn = false;
            // Cancels a running fade in, so it cannot switch to the lit material partway through
            // the removal.
            StopAllCoroutines();
            StartCoroutine(RemoveRoutine(SpritesDissolve.dissolveDuration));
        }

        public void ReturnToDefaultMaterial()
        {
            _spriteRenderer.material = _litDefault;
            doneFadingIn = true;
        }

        public void ReturnToDissolve()
        {
            _spriteRenderer.material = myDissolveInst;
        }

        private System.Collections.IEnumerator FillRoutine(float duration)
        {
            for (float elapsedTime = 0f; elapsedTime < duration; elapsedTime += Time.deltaTime)
            {
                // For example, at 0.5 seconds of the 1 second fade the amount is 0.5. The loop
                // exits before reaching exactly 0, and the material swap that follows ends the
                // fade.
                float fillValue = Mathf.Lerp(1, 0, elapsedTime / duration);
                myDissolveInst.SetFloat(dissolveAmountProperty, fillValue);
                yield return null;
            }
            ReturnToDefaultMaterial();
        }

        private System.Collections.IEnumerator RemoveRoutine(float duration)
        {
            // The switch back is needed because a finished fade in leaves the lit default material
            // on the renderer.
            _spriteRenderer.material = myDissolveInst;

            for (float elapsedTime = 0f; elapsedTime < duration; elapsedTime += Time.deltaTime)
            {
                float fillValue = Mathf.Lerp(0, 1, elapsedTime / duration);
                myDissolveInst.SetFloat(dissolveAmountProperty, fillValue);
                // Nothing follows the loop, so the sprite stays on the dissolve copy with the
                // amount near 1 and doneFadingIn stays false.
                yield return null;
            }
        }
    }
}
