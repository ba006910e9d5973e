/*
 * Runs a two-sided sweep each time the cooldown expires while the game is playing. Two coroutines
 * start together, rotate a pair of capsule trigger colliders through ArcDegrees on opposite sides,
 * and move and scale two projectile objects along a curve. While a sweep runs, Update pins the
 * weapon's rotation to the value captured at its start. The coroutine created for the second
 * collider raises the attack-ended event and resets the shared peak flag, so _onPeak fires once
 * per paired attack.
 */
using System;
using System.Collections;
using DG.Tweening;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class PomPomFlailWeapon : Weapon
    {
        [Header("Local Dependencies")]
        [SerializeField]
        private CapsuleCollider2D _damageDealingTriggerCollider;

        [SerializeField] private CapsuleCollider2D _damageDealingTriggerCollider2;
        
        [SerializeField]
        private ArmchakuProjectile _projectileA;
        
        [SerializeField]
        private ArmchakuProjectile _projectileB;
        
        [Header("Settings")]
        [SerializeField]
        private AnimationCurve _projectileScaleToTimeCurve;

        [Header("Events")] 
        [SerializeField] 
        private UnityEvent _onStart;

        [SerializeField] 
        private UnityEvent _onAttackStarted;

        [SerializeField] 
        private UnityEvent _onAttackEnded;

        [SerializeField]
        private UnityEvent _onPeak;
        
        /// <summary>
        /// Snapshots taken in Awake and refreshed after each sweep, so a change to Duration or
        /// Radius takes effect on the next attack, not mid-sweep.
        /// </summary>
        private float _duration;
        private float _attackRadius;

        private bool _isDoubleCast;
        private bool _doubleCastActive;

        /// <summary>
        /// Shared by both sweep coroutines: whichever passes the peak first raises _onPeak and the
        /// other skips it. Only the coroutine created with isInvokeOnAttackEnded true clears it.
        /// </summary>
        private bool _Peaked;

        private const float TAU = MathF.PI * 2f;
        private float _projectileSpeedTimer;
        /// <summary>
        /// Both coroutines write this flag and the captured rotation; the first one to finish
        /// clears the flag, which ends the rotation pinning in Update.
        /// </summary>
        private bool _isAttackActive;
        private Quaternion _originAttackRotation;

        private void Awake()
        {
            CooldownCountdownMax = RechargeTime;
            _duration = Duration;
            _attackRadius = Radius;
            
            // The colliders start hidden and are shown only while a sweep runs.
            _damageDealingTriggerCollider.gameObject.SetActive(false);
            _damageDealingTriggerCollider2.gameObject.SetActive(false);
        }

        private void Start()
        {
            _onStart?.Invoke();
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
                return;

            CooldownCountdown += Time.deltaTime;
            
            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Subtracting instead of zeroing keeps leftover time: with a max of 2, a frame
                // that lands at 2.03 starts the next cycle at 0.03.
                CooldownCountdown -= CooldownCountdownMax;

                // A pending double cast shortens the next wait to HitTimer for one cycle; the
                // expiry after that restores RechargeTime.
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
                
                // Calculate the forward direction based on the parent's current rotation
                var parentForward = transform.right;
                var parentForward2 = -transform.right;

                // Convert the direction vector to an angle in degrees
                var facingDirectionDegrees2 = Mathf.Atan2(parentForward.y, parentForward.x) * Mathf.Rad2Deg;
                // The two angles differ by 180°. The first collider sweeps from the +right facing
                // and the second from the opposite side, and the second one reports the attack's
                // end.
                var facingDirectionDegrees = Mathf.Atan2(parentForward2.y, parentForward2.x) * Mathf.Rad2Deg;

                _onAttackStarted?.Invoke();
                // Both coroutines start in the same frame, and each tween callback drives both
                // projectiles and both collider rotations; only the collider passed in is shown
                // and hidden.
                StartCoroutine(AttackCoroutine(facingDirectionDegrees2, _damageDealingTriggerCollider, false));
                StartCoroutine(AttackCoroutine(facingDirectionDegrees, _damageDealingTriggerCollider2, true));
            }
            
            // Keep rotation no matter what
            if (_isAttackActive)
            {
                transform.rotation = _originAttackRotation;
            }
        }

        /// <summary>
        /// Resizes the given capsule to the attack radius and shows it, then tweens a progress
        /// value t from -0.25 to 1.25 over _duration on fixed steps, then hides the capsule and
        /// refreshes the snapshots. With ArcDegrees 90 and facing 0, the start angle is 45: t=0
        /// gives 45°, t=1 gives 135°, and t=-0.25 puts the projectiles at 22.5°.
        /// </summary>
        private IEnumerator AttackCoroutine(float facingAngleDegrees, CapsuleCollider2D colliders, bool isInvokeOnAttackEnded)
        {
            // Capture the initial size and offset of the collider
            var originalSize = colliders.size;
            var originalOffset = colliders.offset;
            
            // Calculate the arc in degrees
            var arcDegrees = ArcDegrees;
            var halfArc = arcDegrees / 2f;

            // Define the starting point of the rotation
            var startAttackAngleDegrees = facingAngleDegrees + halfArc;
            
            // t runs past both ends of 0..1, so the unclamped projectile angle overshoots the arc
            // by a quarter on each side while the collider angle stays clamped.
            var t = -0.25f; 

            // The capsule is as long as the radius along X and centred at half of it, so it
            // reaches from the pivot out to the radius.
            originalSize.x = _attackRadius;
            originalOffset.x = _attackRadius / 2f;

            colliders.size = originalSize;
            colliders.offset = originalOffset;
            
            // Set attack position to always be retained
            _originAttackRotation = transform.rotation;
            
            // Enable the collider at the start of the attack
            _isAttackActive = true;
            colliders.gameObject.SetActive(true);

            // WaitForCompletion returns a yield instruction, so the coroutine resumes only after
            // the tween has finished.
            yield return DOTween.To(() => t, value => 
            {
                t = value;

                var offsetDegree = Mathf.LerpUnclamped(0f, arcDegrees, t);
                // Mathf.Lerp clamps t to 0..1, so the collider holds at the arc start until t
                // reaches 0 and at the arc end once t passes 1.
                var clampedDegree = Mathf.Lerp(0f, arcDegrees, t);

                // Calculate the current rotation angle
                var currentAngleDegrees = startAttackAngleDegrees + offsetDegree;
                var currentAngleDegrees2 = startAttackAngleDegrees + clampedDegree;
                
                // Interpolate the scale between 0 and 1 based on the progress of the rotation
                var scaleFactor = _projectileScaleToTimeCurve.Evaluate(t);

                // Update the transform's rotation
                _damageDealingTriggerCollider.transform.rotation = Quaternion.Euler(0f, 0f, currentAngleDegrees2);
                // Adding 180 puts the second collider opposite the shared sweep angle.
                _damageDealingTriggerCollider2.transform.rotation = Quaternion.Euler(0f, 0f, currentAngleDegrees2 + 180f);
                
                // Update the transform's position for projectile A
                _projectileA.SetPositionFromAngle(currentAngleDegrees, 0.0f);
                _projectileA.transform.localScale = Vector3.one * scaleFactor;
                
                // Update the transform's position for projectile B
                _projectileB.SetPositionFromAngle(currentAngleDegrees + 180f, 0.0f);
                _projectileB.transform.localScale = Vector3.one * scaleFactor;
                
                // Fires once progress passes 0.25, a quarter of the way into the clamped arc.
                if (t > 0.25f && !_Peaked)
                {
                    _onPeak?.Invoke();
                    _Peaked = true;
                }
            }, 1.25f, _duration).SetUpdate(UpdateType.Fixed).WaitForCompletion();

            // Disable the collider at the end of the attack
            colliders.gameObject.SetActive(false);
            
            transform.localRotation = Quaternion.identity;
            
            // Disable attack position rotation
            _isAttackActive = false;
            
            _duration = Duration;
            _attackRadius = Radius;

            // Only one of the paired coroutines passes true, so the end event and the peak reset
            // happen once per attack.
            if (isInvokeOnAttackEnded)
            { 
                _onAttackEnded?.Invoke();
                _Peaked = false;
            }
        }
    }
}
