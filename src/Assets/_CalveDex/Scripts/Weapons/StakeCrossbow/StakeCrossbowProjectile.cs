/*
 * Flies a bolt along an arc from its spawn point to a stored target position, then damages what
 * lies around the landing point and removes itself. Initialize must come before Shoot, since the
 * coroutine reads the stored target. ShootCoroutine drives one progress value t from 0 to 0.5 and
 * then from 0.5 to 1 with two DOTween tweens, each applying the same position, rotation and scale
 * formula. On landing it hits up to Pierce damageables, enemies first.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using CalveDex.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class StakeCrossbowProjectile : Weapon 
    {
        /// <summary>
        /// Peak height in world units, added at t = 0.5, where sin(πt) reaches 1.
        /// </summary>
        [Header("Settings")]
        [SerializeField] private float _tweenBounceHeight = 1f;
        [SerializeField] private float _minScale = 0.5f;
        /// <summary>
        /// Seconds for the first half of the flight; the second half takes the weapon's Duration
        /// instead.
        /// </summary>
        [SerializeField] private float _timeToReachPeak = 0.25f;
        [SerializeField] private Ease _tweenToPeakEase = Ease.InOutQuart;
        [SerializeField] private Ease _tweenToLandEase = Ease.InOutQuart;
            
        [Header("Local Dependencies")]
        [SerializeField] private PlayerWeapon _playerWeapon;
        [SerializeField] private Transform _visualsTransform;
        
        [Header("Events")]
        [SerializeField] private UnityEvent<Vector3, Quaternion> _onProjectileLanded;
        
        private Vector2 _targetPosition;
        
        public void Initialize(in Vector2 targetPosition)
        {
            // Stored as 2D, so the flight's target has z = 0 once widened back to Vector3 for the
            // coroutine.
            _targetPosition = targetPosition;
        }

        public void Shoot()
        {
            StartCoroutine(ShootCoroutine(_targetPosition));
        }

        private IEnumerator ShootCoroutine(Vector3 targetPosition)
        {
            // Cached at launch so the landing uses the stats current when the bolt was fired.
            float cachedDuration = Duration;
            float cachedRadiusSecondary = RadiusSecondary;
            int cachedPierce = Pierce;
            
            var startPos = transform.position;
            // A target straight above or below counts as being to the right.
            bool isTargetToLeft = targetPosition.x - startPos.x < 0;

            float t = 0f;
            
            // Both tweens write the same shared t and repeat the same setter; keep the two setters
            // identical or the motion jumps at the peak.
            Tween tweenToPeak = DOTween.To(
                getter: () => t,
                setter: value =>
                {
                    t = value;

                    // Vertical position with parabola + scale effect
                    float arc = Mathf.Sin(Mathf.PI * t); // 0 to 1 to 0
                    float heightOffset = arc * _tweenBounceHeight;

                    // Position lerp
                    Vector3 horizontalPos = Vector3.Lerp(startPos, targetPosition, t);
                    horizontalPos.y += heightOffset;
                    transform.position = horizontalPos;
                    
                    // Rotation effect based on progress
                    float angle = Mathf.PI * t * Mathf.Rad2Deg;
                    // angle is 180t degrees, so a bolt going right turns from 90° at launch to 0°
                    // at the peak and -90° at landing, and one going left turns from 90° through
                    // 180° to 270°.
                    if (!isTargetToLeft)
                    {
                        angle = 90 - angle;
                    }
                    else
                    {
                        angle = 90 + angle;
                    }
                    transform.rotation = Quaternion.Euler(0f, 0f, angle);

                    // Scale lerp
                    float scaleCurve = Mathf.Cos(Mathf.PI * t); // 1 → -1
                    float scaleFactor = MathHelper.Map(-1, 1, _minScale, 1, scaleCurve);
                    _visualsTransform.localScale = Vector3.one * scaleFactor;
                },
                endValue: 0.5f,
                duration: _timeToReachPeak
            ).SetEase(_tweenToPeakEase);

            yield return tweenToPeak.WaitForCompletion();

            // DOTween reads the start value from the getter, so this tween continues from t = 0.5
            // rather than restarting at 0; each half uses its own ease.
            Tween tweenToLand = DOTween.To(
                getter: () => t,
                setter: value =>
                {
                    t = value;

                    // Vertical position with parabola + scale effect
                    float arc = Mathf.Sin(Mathf.PI * t); // 0 to 1 to 0
                    float heightOffset = arc * _tweenBounceHeight;

                    // Position lerp
                    Vector3 horizontalPos = Vector3.Lerp(startPos, targetPosition, t);
                    horizontalPos.y += heightOffset;
                    transform.position = horizontalPos;

                    // Rotation effect based on progress
                    float angle = Mathf.PI * t * Mathf.Rad2Deg;
                    if (!isTargetToLeft)
                    {
                        angle = 90 - angle;
                    }
                    else
                    {
                        angle = 90 + angle;
                    }
                    transform.rotation = Quaternion.Euler(0f, 0f, angle);

                    // Scale lerp
                    float scaleCurve = Mathf.Cos(Mathf.PI * t); // 1 → -1
                    float scaleFactor = MathHelper.Map(-1, 1, _minScale, 1, scaleCurve);
                    _visualsTransform.localScale = Vector3.one * scaleFactor;
                },
                endValue: 1,
                duration: cachedDuration
            ).SetEase(_tweenToLandEase);
            
            yield return tweenToLand.WaitForCompletion();

            // Ordering by "is not Enemy" puts enemies first because false sorts before true;
            // ThenBy with a random key shuffles within each group.
            var damageables = DamageableHelper.FindAllDamageablesInCircle(targetPosition, cachedRadiusSecondary)
                .OrderBy(d => d is not Enemy)
                .ThenBy(_ => UnityEngine.Random.value)
                .ToList();

            // At most Pierce targets are hit; a Pierce of zero hits nothing, and when there are
            // fewer damageables than Pierce every one of them is hit.
            for (int i = 0; i < damageables.Count && i < cachedPierce; i++)
            {
                _playerWeapon.HitDamageable(damageables[i]);
            }
            
            _onProjectileLanded?.Invoke(transform.position, transform.rotation);
            Destroy(gameObject);
        }

        private void OnValidate()
        {
            if (_playerWeapon == null)
            {
                _playerWeapon = GetComponent<PlayerWeapon>();
            }
        }
    }
}
