/*
 * Turns a familiar's movement into animator parameters and sprite facing, and plays hit and death
 * feedback. Familiar calls OnLateUpdate each frame. OnLateUpdate reads the movement component's
 * velocity, normalizes it for the animator and flips the sprite by horizontal direction. While
 * enabled, it also listens to the familiar's DamageTakenNoDeath and Died events to trigger the hit
 * animation with an alpha flash, and the death animation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalveDex.Pawns
{
    [DisallowMultipleComponent]
    public class FamiliarVisuals : MonoBehaviour
    {
        [SerializeField]
        [Header("Local Dependencies")]
        private Familiar _familiar;
        [SerializeField]
        private FamiliarMovement _familiarMovement;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private SpriteRenderer _spriteRenderer;

        /// <summary>
        /// Below this speed the sprite keeps its last facing, so a nearly still familiar does not
        /// turn around.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f)]
        [Header("Settings")]
        private float _minimumSpeedToSpriteFlipX = 0.05f;

        [SerializeField]
        private float _takeDamageWhiteFlashDuration = 1f;
        /// <summary>
        /// Angular rate of the alpha sine wave. A rate of 10 gives one full fade cycle about every
        /// 0.63 s (2π/10).
        /// </summary>
        [SerializeField]
        private float _takeDamageWhiteFlashRate = 10f;

        /// <summary>
        /// When true, the flip is inverted, so the sprite flips while moving right instead of left.
        /// </summary>
        [SerializeField]
        private bool _spriteFlipX = true;

        public Animator Animator => _animator;

        private static readonly int ANIMATOR_INPUT_X = Animator.StringToHash("inputX");
        private static readonly int ANIMATOR_INPUT_Y = Animator.StringToHash("inputY");
        private static readonly int ANIMATOR_INPUT_MAGNITUDE = Animator.StringToHash("inputMagnitude");
        private static readonly int ANIMATOR_LAST_DIRECTION_X = Animator.StringToHash("lastDirectionX");
        private static readonly int ANIMATOR_LAST_DIRECTION_Y = Animator.StringToHash("lastDirectionY");
        private static readonly int ANIMATOR_TAKE_DAMAGE = Animator.StringToHash("takeDamage");
        private static readonly int ANIMATOR_DEAD = Animator.StringToHash("dead");

        private Coroutine _damageFlashCoroutine;
        private Color _damageFlashOriginalColor;
        
        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable ties the handlers to the time this
        /// component is enabled.
        /// </summary>
        private void OnEnable()
        {
            _familiar.DamageTakenNoDeath += OnDamageTakenNoDeath;
            _familiar.Died += OnDeath;
        }

        public void OnLateUpdate()
        {
            var currentSpeed = _familiarMovement.CurrentSpeed;

            // Divides by speed to get a unit direction, using 1 when stopped to avoid dividing by
            // zero, so a still familiar sends (0,0). For example, velocity (3,4) has speed 5 and
            // gives direction (0.6,0.8).
            var velocity = _familiarMovement.CurrentVelocity / (currentSpeed > 0f ? currentSpeed : 1f);

            _animator.SetFloat(ANIMATOR_INPUT_MAGNITUDE, currentSpeed);
            _animator.SetFloat(ANIMATOR_INPUT_X, velocity.x);
            _animator.SetFloat(ANIMATOR_INPUT_Y, velocity.y);
            // Last direction receives the same values every frame, including (0,0) while stopped.
            _animator.SetFloat(ANIMATOR_LAST_DIRECTION_X, velocity.x);
            _animator.SetFloat(ANIMATOR_LAST_DIRECTION_Y, velocity.y);

            if (currentSpeed >= _minimumSpeedToSpriteFlipX)
            {
                // A velocity.x of exactly 0 counts as not flipped before the optional inversion.
                var flipX = velocity.x < 0f;
                if (_spriteFlipX)
                {
                    flipX = !flipX;
                }

                _spriteRenderer.flipX = flipX;
            }
        }

        private void OnDamageTakenNoDeath()
        {
            _animator.SetTrigger(ANIMATOR_TAKE_DAMAGE);
            // A running flash is stopped and its color restored first, so the new coroutine
            // captures the true original color rather than a half-faded one.
            if (_damageFlashCoroutine != null)
            {
                StopCoroutine(_damageFlashCoroutine);
                _spriteRenderer.color = _damageFlashOriginalColor;
            }
            _damageFlashCoroutine = StartCoroutine(Co_OnDamageTakenOnDeath());
        }

        private IEnumerator Co_OnDamageTakenOnDeath()
        {
            _damageFlashOriginalColor = _spriteRenderer.color;

            // Alpha follows (sin(t·rate)+1)/2, so it starts at 0.5 and swings between 0 and 1. The
            // RGB channels are untouched, and the original color, including alpha, is restored
            // when the duration ends.
            for (float elapsedTime = 0f; elapsedTime < _takeDamageWhiteFlashDuration; elapsedTime += Time.deltaTime)
            {
                var newColor = _spriteRenderer.color;

                var time = elapsedTime * _takeDamageWhiteFlashRate;
                newColor.a = (Mathf.Sin(time) + 1f) * 0.5f;
                _spriteRenderer.color = newColor;

                yield return null;
            }

            _spriteRenderer.color = _damageFlashOriginalColor;
            _damageFlashCoroutine = null;
        }

        private void OnDeath()
        {
            _animator.SetTrigger(ANIMATOR_DEAD);
        }

        private void OnDisable()
        {
            _familiar.DamageTakenNoDeath -= OnDamageTakenNoDeath;
            _familiar.Died -= OnDeath;
        }

        private void OnValidate()
        {
            if (_familiar == null)
            {
                _familiar = GetComponent<Familiar>();
            }

            if (_familiarMovement == null)
            {
                _familiarMovement = GetComponent<FamiliarMovement>();
            }

            if (_animator == null)
            {
                _animator = GetComponentInChildren<Animator>();
            }

            if (_spriteRenderer == null)
            {
                _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            }
        }
    }
}
