/*
 * Throws one projectile along a curved path to a point Radius units away, rests for two seconds
 * where it lands, then replaces itself with a MaceratedHurlProjectileExplosion at that spot. The
 * owning MaceratedHurlWeapon calls Initialize before Shoot to set the direction, the side the arc
 * bows toward and the knockback origin. A DOTween tween of a 0..1 parameter moves and tilts the
 * projectile. When the tween finishes, the damage trigger is turned off, the stop event fires, and
 * a second coroutine handles the delayed explosion. Self-destruction runs OnDestroy, which removes
 * the projectile from the weapon's tracked set.
 */
using System.Collections;
using DG.Tweening;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class MaceratedHurlProjectile : Weapon
    {
        [Header("Local Dependencies")]
        [SerializeField]
        private Collider2D _damageDealingTriggerCollider;

        [SerializeField] private WeaponKnockbackAddon _weaponKnockbackAddon;
        /// <summary>
        /// Prefab instantiated at the landing point once the two-second rest is over.
        /// </summary>
        [SerializeField] private MaceratedHurlProjectileExplosion _projectileExplosion;

        [Header("Events")]
        [SerializeField]
        private UnityEvent _onProjectileStop;

        /// <summary>
        /// Owning weapon; it is notified when this projectile is destroyed.
        /// </summary>
        private MaceratedHurlWeapon _limbSpearsWeapon;

        [Tooltip("Easing function of the tween")]
        [Header("Settings")]
        [SerializeField]

        private Ease _tweenEase = Ease.OutQuad;

        [Tooltip("The height of the trajectory")]
        [SerializeField]
        private float _trajectoryHeight = 0.5f;

        private Vector3 _startPosition;
        private Vector2 _direction;
        private Vector2 _trajectoryHeightDirection;
        
        public void Initialize(MaceratedHurlWeapon limbSpearsWeapon, in Vector2 direction)
        {
            _limbSpearsWeapon = limbSpearsWeapon;
            _direction = direction;
            // The counter-clockwise perpendicular of the direction, e.g. (0,1) for a rightward
            // throw.
            _trajectoryHeightDirection = Quaternion.Euler(0, 0, 90) * direction;
            // With y made non-negative, a leftward throw (perpendicular (0,-1)) still bows upward,
            // as (0,1).
            _trajectoryHeightDirection.y = Mathf.Abs(_trajectoryHeightDirection.y);
            _weaponKnockbackAddon.SetKnockbackOrigin(limbSpearsWeapon.transform);
        }

        public void Shoot()
        {
            StartCoroutine(ShootCoroutine());
        }

        private IEnumerator ShootCoroutine()
        {
            var startPos = transform.position;
            var targetPos = startPos + new Vector3(_direction.x, _direction.y) * Radius;
            // Used as the tween duration in seconds: Radius 3 and ProjectileSpeed 6 give 0.5 s.
            float speed = Radius / ProjectileSpeed;
           

            float t = 0;
            // Animate the time factor parameter of the Lerp
            yield return DOTween.To(
                    () => t,
                    value =>
                    {
                        t = value;

                        // Calculate height offset
                        var theta = Mathf.PI * t;
                        // sin(pi*t) is 0 at launch and landing and peaks at t = 0.5, so the arc
                        // reaches its full height mid-flight.
                        float heightOffset = Mathf.Sin(theta) * _trajectoryHeight;

                        // Adjust position
                        Vector3 horizontalPos = Vector3.Lerp(startPos, targetPos, t);
                        Vector3 verticalOffset = _trajectoryHeightDirection * heightOffset;
                        // Offsetting the straight-line lerp sideways bends the path, while both
                        // end points stay on the line.
                        transform.position = horizontalPos + verticalOffset;
                    
                        // Calculate the angle using Atan2
                        float horizontalAngle = Mathf.Atan2(_direction.y, _direction.x) * Mathf.Rad2Deg;
                    
                        // Compute a rotational offset based on cosine to simulate the bend
                        float deltaRotation = Mathf.Cos(theta) * Mathf.Rad2Deg * _trajectoryHeight;
                    
                        // Adjust the direction so the bend is correct regardless of left or right
                        if (_direction.x <= -0.01f)
                        {
                            // Mirrors the tilt for leftward throws, because their arc was turned
                            // the other way by the Abs.
                            deltaRotation *= -1;
                        }

                        // Flight heading plus a tilt that goes from about +28.6 degrees at launch
                        // to about -28.6 at landing for the default height of 0.5.
                        transform.rotation = Quaternion.Euler(0, 0, horizontalAngle + deltaRotation);
                    },
                    endValue: 1,
                    duration: speed)
                .SetEase(_tweenEase)
                .WaitForCompletion();

            // Once landed, the projectile no longer damages anything during its two-second rest.
            _damageDealingTriggerCollider.enabled = false;
            _onProjectileStop?.Invoke();
            
            // Started as a separate coroutine, so the stop event has already fired before the
            // delay begins.
            StartCoroutine(SpawnExplosion());
        }

        public IEnumerator SpawnExplosion()
        {
            // The projectile stays visible at the landing point for two seconds before exploding.
            yield return new WaitForSeconds(2f);
            var projectileExplosion = Instantiate<MaceratedHurlProjectileExplosion>(_projectileExplosion, transform.position, Quaternion.identity);

            var vec3 = transform.position;
            // The explosion deals its damage in its own Start, which runs after this call, so its
            // position and explode event are set first.
            projectileExplosion.Initialize(vec3);
            
            // Destroying this object runs OnDestroy, which takes it out of the weapon's active
            // set.
            Destroy(this.gameObject);
        }
        private void OnDestroy()
        {
            if (_limbSpearsWeapon != null)
            {
                _limbSpearsWeapon.OnProjectileDestroyed(this);
            }
        }
        
        private void OnValidate()
        {
            // In the editor, fills the knockback addon from this GameObject when the field is left
            // empty.
            if (_weaponKnockbackAddon == null)
            {
                _weaponKnockbackAddon = GetComponent<WeaponKnockbackAddon>();
            }
        }
    }
}
