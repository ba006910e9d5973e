/*
 * Animates one resonant ring burst as a pulsing trigger area. Start disables the knockback addon,
 * enables the collider at radius 0 and scales two visuals. A coroutine then tweens the collider
 * radius in three fixed-step stages: out to Radius/2 over 2.5 s, back to 0 over 1 s, then out to
 * the full Radius over 0.5 s with knockback enabled. Each stage boundary raises _startBurst,
 * _closeBurst or _endBurst, and the collider is disabled after about 4 seconds.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace CalveDex.Weapons
{
    public class ResonantRingBurstProjectile : Weapon
    {
        [Header("Settings")]
        [SerializeField]
        private Ease _tweenEase = Ease.Linear;

        [Header("Local Dependencies")]
        [SerializeField]
        private CircleCollider2D _circleCollider;

        [Header("Events")]
        public UnityEvent _startBurst;
        public UnityEvent _closeBurst;
        [FormerlySerializedAs("endBurst")]
        public UnityEvent _endBurst;

        /// <summary>
        /// Must exist on the same GameObject, because Start reads it with GetComponent and disables
        /// it until the final expansion.
        /// </summary>
        WeaponKnockbackAddon knockbackAddon;

        /// <summary>
        /// Needs at least two entries: index 0 is scaled to Radius/2 and index 1 to the full
        /// Radius, matching the first and last collider sizes.
        /// </summary>
        public List<Transform> visualsVFX;
        #region Methods

        private void Start()
        {
            knockbackAddon = GetComponent<WeaponKnockbackAddon>();
            knockbackAddon.enabled = false;
            _circleCollider.enabled = true;
            _circleCollider.radius = 0;
            visualsVFX[0].localScale = new Vector3(Radius / 2, Radius / 2, Radius / 2);
            visualsVFX[1].localScale = new Vector3(Radius, Radius, Radius);
            StartCoroutine(Co_ResonantRingBurstProjectile());
        }

        private IEnumerator Co_ResonantRingBurstProjectile()
        {
            StartBurst();

            // UpdateType.Fixed steps the radius in the physics update, in line with the 2D
            // collider it resizes.
            yield return DOTween.To(
                    () => _circleCollider.radius,
                    r => _circleCollider.radius = r,
                    Radius / 2,
                    2.5f
                ).SetEase(_tweenEase)
                .SetUpdate(UpdateType.Fixed)
                .WaitForCompletion();

            CloseBurst();

            yield return DOTween.To(
                   () => _circleCollider.radius,
                   r => _circleCollider.radius = r,
                   0,
                   1f
               ).SetEase(_tweenEase)
               .SetUpdate(UpdateType.Fixed)
               .WaitForCompletion();

            EndBurst();

            yield return DOTween.To(
                   () => _circleCollider.radius,
                   r => _circleCollider.radius = r,
                   Radius,
                   0.5f
               ).SetEase(_tweenEase)
               .SetUpdate(UpdateType.Fixed)
               .WaitForCompletion();
            _circleCollider.enabled = false;
        }

        void StartBurst()
        {
            _startBurst?.Invoke();
        }

        void CloseBurst()
        {
            _closeBurst?.Invoke();
        }

        void EndBurst()
        {
            // Knockback turns on only for the final expansion to the full Radius.
            knockbackAddon.enabled = true;
            _endBurst?.Invoke();
        }
        #endregion

        #region Unity

        [ContextMenu("Refresh")]
        private void OnValidate()
        {
            if (Data == null)
            {
                return;
            }

            // Sets the editor preview to the full radius; Start resets it to 0 at runtime.
            _circleCollider.radius = Radius;
        }
        #endregion
    }
}
