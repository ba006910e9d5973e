/*
 * Swings a damage trigger through an arc in front of the weapon on a timed cooldown while the game
 * is playing. Update advances the cooldown and starts AttackCoroutine with the current facing
 * angle. The coroutine sizes and enables the capsule trigger, then tweens a parameter that rotates
 * the trigger through the arc and drives the projectile's angle and scale. When the tween ends it
 * disables the trigger and restores state. While an attack runs, Update pins the weapon's rotation
 * to the value captured at the attack's start, so turning the owner does not bend the swing.
 */
using System.Collections;
using DG.Tweening;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class ArmchakuWeapon : Weapon
    {
        [SerializeField]
        [Header("Local Dependencies")]
        private CapsuleCollider2D _damageDealingTriggerCollider;
        [SerializeField]
        private ArmchakuProjectile _projectileA;
        [SerializeField]
        private AnimationCurve _projectileScaleToTimeCurve;
        [SerializeField]
        [Header("Events")]
        private UnityEvent _onStart;
        [SerializeField]
        private UnityEvent _onAttackStarted;
        [SerializeField]
        private UnityEvent _onAttackEnded;

        private bool _isDoubleCastActive;
        private bool _isDoubleCastQueued;
        /// <summary>
        /// _duration and _attackRadius are cached from Duration and Radius in Awake and refreshed
        /// after every attack, so a value changed mid-swing only takes effect on the next swing.
        /// </summary>
        private float _duration;
        private float _attackRadius;
        private bool _isDoubleCast;
        private bool _doubleCastActive;
        private bool _isAttackActive;
        private Quaternion _originAttackRotation;
        private void Awake()
        {
            CooldownCountdownMax = RechargeTime;
            _duration = Duration;
            _attackRadius = Radius;
            _damageDealingTriggerCollider.gameObject.SetActive(false);
        }
        private void Start()
        {
            _onStart?.Invoke();
        }
        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            CooldownCountdown += Time.deltaTime;

            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Subtracting the max instead of zeroing keeps the overshoot: with max 2 and
                // countdown 2.1, 0.1 carries toward the next attack.
                CooldownCountdown -= CooldownCountdownMax;

                // A pending double cast makes the next wait HitTimer instead of RechargeTime.
                if (_isDoubleCast)
                {
                    CooldownCountdownMax = HitTimer;

                    _doubleCastActive = true;
                    _isDoubleCast = false;
                }
                else
                {
                    CooldownCountdownMax = RechargeTime;

                    _doubleCastActive = false;
                }

                // Facing angle comes from local +x; a right vector of (0, 1) gives 90°.
                Vector2 truncatedForward = transform.right;
                float facingAngleDegrees = Mathf.Atan2(truncatedForward.y, truncatedForward.x) * Mathf.Rad2Deg;
                StartCoroutine(AttackCoroutine(facingAngleDegrees));
            }

            if (_isAttackActive)
            {
                transform.rotation = _originAttackRotation;
            }
        }
        private IEnumerator AttackCoroutine(float facingAngleDegrees)
        {
            Transform damageDealingTransform = _damageDealingTriggerCollider.transform;
            Vector2 triggerSize = _damageDealingTriggerCollider.size;
            Vector2 triggerOffset = _damageDealingTriggerCollider.offset;

            float arcDegrees = ArcDegrees;
            // The arc is centred on the facing: facing 0 with an arc of 90 starts at -45.
            float halfArcDegrees = arcDegrees / 2;
            float startAttackAngleDegrees = facingAngleDegrees - halfArcDegrees;
            float t = -0.25f;

            // Capsule length equals the radius and its offset is half of that, so it spans 0 to
            // the radius along local x and sweeps around the origin when the transform rotates.
            triggerSize.x = _attackRadius;
            triggerOffset.x = _attackRadius / 2;

            _damageDealingTriggerCollider.size = triggerSize;
            _damageDealingTriggerCollider.offset = triggerOffset;

            _damageDealingTriggerCollider.gameObject.SetActive(true);

            _originAttackRotation = this.transform.rotation;
            _isAttackActive = true;

            _onAttackStarted?.Invoke();

            // t tweens from -0.25 to 1.25 over _duration in fixed update. The trigger uses clamped
            // Lerp, so it holds at the arc's start early and at its end late, while the projectile
            // uses LerpUnclamped and overshoots. Example with facing 0 and arc 90: at t -0.25 the
            // projectile is at -67.5 and the trigger at -45; at t 0.5 both are at 0; at t 1.25 the
            // projectile is at 67.5 and the trigger at 45. The scale curve is sampled across
            // -0.25..1.25.
            yield return DOTween.To(() => t, (value) =>
            {
                t = value;
                float x = Mathf.LerpUnclamped(0f, arcDegrees, t);
                float y = Mathf.Lerp(0f, arcDegrees, t);

                float startAngularPosition = startAttackAngleDegrees + x;
                float angularPosition = startAttackAngleDegrees + y;
                float scale = _projectileScaleToTimeCurve.Evaluate(t);

                damageDealingTransform.rotation = Quaternion.Euler(0, 0, angularPosition);
                _projectileA.SetPositionFromAngle(startAngularPosition, 0f);
                _projectileA.transform.localScale = Vector3.one * scale;

            }, 1.25f, _duration).SetUpdate(UpdateType.Fixed).WaitForCompletion();

            _damageDealingTriggerCollider.gameObject.SetActive(false);
            _duration = Duration;
            _attackRadius = Radius;
            // Resets local rotation to identity, and clearing the flag releases the rotation pin
            // in Update.
            transform.localRotation = Quaternion.identity;
            _isAttackActive = false;

            _onAttackEnded?.Invoke();
        }
        /// <summary>
        /// Editor preview, skipped when Data is null: two red lines at plus and minus half the arc
        /// around transform.right, each Radius long, plus a wire circle of Radius.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (Data == null)
            {
                return;
            }

            float arcDegrees = ArcDegrees;
            float halfArcDegrees = arcDegrees / 2;

            Vector3 weaponOriginPosition = transform.position;
            Vector3 fixedRange = transform.right * Radius;

            Gizmos.color = Color.red;
            Gizmos.DrawLine(weaponOriginPosition, weaponOriginPosition + Quaternion.Euler(0f, 0f, -halfArcDegrees) * fixedRange);
            Gizmos.DrawLine(weaponOriginPosition, weaponOriginPosition + Quaternion.Euler(0f, 0f, halfArcDegrees) * fixedRange);
            Gizmos.DrawWireSphere(weaponOriginPosition, Radius);
        }
        /// <summary>
        /// Applies the same sizing attacks use, so the trigger matches Radius in the editor: Radius
        /// 3 gives size.x 3 and offset.x 1.5.
        /// </summary>
        private void OnValidate()
        {
            Vector2 size = _damageDealingTriggerCollider.size;
            Vector2 offset = _damageDealingTriggerCollider.offset;

            size.x = Radius;
            offset.x = Radius / 2;

            _damageDealingTriggerCollider.size = size;
            _damageDealingTriggerCollider.offset = offset;
        }
    }
}
