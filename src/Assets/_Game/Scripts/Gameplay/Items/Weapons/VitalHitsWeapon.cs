/*
 * Swings capsule trigger colliders and paired projectiles through an arc centred on the weapon's
 * facing. Update runs the cooldown in the Playing state and starts AttackCoroutine with the
 * current facing angle; while a swing runs, Update pins the rotation to where the swing began. The
 * coroutine resizes and enables the colliders, then drives one fixed-step DOTween value that
 * rotates both colliders and projectiles. When the tween completes, it disables the colliders,
 * refreshes the cached duration and radius, and resets the rotation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class VitalHitsWeapon : Weapon
    {
        [SerializeField]
        [Header("Local Dependencies")]
        private List<CapsuleCollider2D> _damageDealingTriggerColliders;
        [SerializeField]
        private List<VitalHitsProjectile> _projectiles;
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
        /// Cached from Duration and Radius in Awake and refreshed only after each swing ends, so
        /// stat changes apply from the next swing.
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

            // Colliders stay off until a swing enables them.
            _damageDealingTriggerColliders.ForEach(item => item.gameObject.SetActive(false));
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
                CooldownCountdown -= CooldownCountdownMax;
                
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
                
                // Example: transform.right of (0, 1) gives Atan2(1, 0) = 90°.
                var facingDir = (Vector2)transform.right;
                var facingAngle = Mathf.Atan2(facingDir.y, facingDir.x) * Mathf.Rad2Deg;
                StartCoroutine(AttackCoroutine(facingAngle));
            }

            // Re-applied every frame so the arc stays where it started even if the weapon is
            // rotated during the swing.
            if (_isAttackActive)
            {
                transform.rotation = _originAttackRotation;
            }
        }

        private IEnumerator AttackCoroutine(float facingAngleDegrees)
        {
            var damageDealingTransforms = new List<Transform>();
            var damageDealingTriggerColliderSizes = new List<Vector2>();
            var damageDealingTriggerColliderOffsets = new List<Vector2>();
            _damageDealingTriggerColliders.ForEach(item =>
            {
                damageDealingTransforms.Add(item.gameObject.transform);
                damageDealingTriggerColliderSizes.Add(item.size);
                damageDealingTriggerColliderOffsets.Add(item.offset);
            });
        
            var arcDegrees = ArcDegrees;
            var halfArc = arcDegrees / 2;
            var startAttackAngleDegrees = facingAngleDegrees - halfArc;
            var t = -0.25f;
            var halvedRadius = _attackRadius / 2;
            // Capsule width becomes the radius and its x offset half of it, so each collider spans
            // from the pivot out to the radius: radius 4 gives size.x 4 and offset.x 2, covering
            // 0..4.
            for (var i = 0; i < damageDealingTriggerColliderSizes.Count; i++)
            {
                damageDealingTriggerColliderSizes[i] = new Vector2(_attackRadius, damageDealingTriggerColliderSizes[i].y);
                damageDealingTriggerColliderOffsets[i] = new Vector2(halvedRadius, damageDealingTriggerColliderOffsets[i].y);
            }
            
            for (var i = 0; i < _damageDealingTriggerColliders.Count; i++)
            {
                _damageDealingTriggerColliders[i].size = damageDealingTriggerColliderSizes[i];
                _damageDealingTriggerColliders[i].offset = damageDealingTriggerColliderOffsets[i];
                _damageDealingTriggerColliders[i].gameObject.SetActive(true);
            }

            _originAttackRotation = transform.rotation;
            _isAttackActive = true;
            _onAttackStarted?.Invoke();
            // t runs from -0.25 to 1.25 over _duration in fixed update. Projectiles use the
            // unclamped lerp and overshoot both ends, while colliders use the clamped lerp and
            // hold at the ends. Example: facing 90° and arc 120° give a start of 30°; at t -0.25
            // projectiles point to 0° and colliders to 30°; at 0.5 both point to 90°; at 1.25
            // projectiles point to 180° and colliders to 150°.
            yield return DOTween
                .To(() => t, value => {
                    t = value;
                    var leftDegrees = Mathf.LerpUnclamped(0, arcDegrees, t);
                    var rightDegrees = Mathf.Lerp(0, arcDegrees, t);
                    var centerNextAngleUnclamped = startAttackAngleDegrees + leftDegrees;
                    var currentDamageAngle = startAttackAngleDegrees + rightDegrees;
                    // Scale is the curve value times the radius; for t outside 0..1, the curve's
                    // own wrap modes decide the value.
                    var t2 = _projectileScaleToTimeCurve.Evaluate(t);
                    var newWeaponRadius = t2 * _attackRadius;
                    var newLocalScale = Vector3.one * newWeaponRadius;
                    for (var i = 0; i < damageDealingTransforms.Count; i++)
                    {
                        var targetAngleUnclamped = currentDamageAngle;
                        var quaternion = Quaternion.Euler(0, 0, targetAngleUnclamped + _projectiles[i].AddedRotationZ);
                        damageDealingTransforms[i].rotation = quaternion;
                    }
            
                    _projectiles.ForEach(item =>
                    {
                        // A radius of 0 keeps each projectile at its parent's position, so only
                        // its rotation follows the sweep.
                        item.SetPositionFromAngle(centerNextAngleUnclamped, 0);
                        item.transform.localScale = newLocalScale;
                    });
                    
                }, 1.25f, _duration)
                .SetUpdate(UpdateType.Fixed)
                .WaitForCompletion();

            // Runs after the tween completes; localRotation returns to identity relative to the
            // parent.
            _damageDealingTriggerColliders.ForEach(item => item.gameObject.SetActive(false));
            _duration = Duration;
            _attackRadius = Radius;
            transform.localRotation = Quaternion.identity;
            _isAttackActive = false;
            _onAttackEnded?.Invoke();
        }
    }
}
