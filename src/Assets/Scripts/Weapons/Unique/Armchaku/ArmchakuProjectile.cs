/*
 * Places an object on a circle around its parent from an angle in degrees. It can either snap
 * straight to that point or ease toward it frame by frame. Both paths compute the same target
 * pose, store it in two cached fields and then push those fields to the transform. The cached
 * fields carry the smoothed pose between calls, so a snap also becomes the starting point for
 * later eases. A parent transform is required, because the circle is centred on it.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class ArmchakuProjectile : Weapon
    {
        [field: SerializeField]
        [field: Header("Local Dependencies")]
        public Transform RopeAttachmentTransform { get; private set; }
        [SerializeField]
        [Min(0f)]
        [Header("Settings")]
        private float _moveLerpSpeed = 2f;
        [Min(0f)]
        [SerializeField]
        private float _rotationLerpSpeed = 2f;
        /// <summary>
        /// Smoothed pose kept between calls; Start seeds it from the transform, so the first ease
        /// begins from where the object was placed.
        /// </summary>
        private Vector3 _currentPosition;
        private Quaternion _currentRotation;
        private void Start()
        {
            _currentPosition = transform.position;
            _currentRotation = transform.rotation;
        }
        private void UpdateTransformPositionAndRotation()
        {
            transform.position = _currentPosition;
            transform.rotation = _currentRotation;
        }
        /// <summary>
        /// Degrees are converted to radians, and the offset (cos, sin) * radius in the XY plane is
        /// added to the parent's world position. The rotation's z is Atan2(sin, cos), the same
        /// angle wrapped into -180..180, so the object faces outward. Example: theta 90 and radius
        /// 2 give offset (0, 2) and rotation 90°, while theta 270 gives rotation -90°. A radius of
        /// 0 puts the object on the parent and only turns it.
        /// </summary>
        public void SetPositionFromAngle(float theta, float radius)
        {
            theta *= Mathf.Deg2Rad;
            float cos = Mathf.Cos(theta);
            float sin = Mathf.Sin(theta);
            Vector2 pointOnOrbit = new Vector2(cos, sin) * radius;
            Vector3 targetPosition = new Vector3(pointOnOrbit.x, pointOnOrbit.y, 0);
            _currentPosition = transform.parent.position + targetPosition;
            _currentRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(sin, cos) * Mathf.Rad2Deg);
            UpdateTransformPositionAndRotation();
        }
        public void LerpPositionFromAngle(float theta, float radius)
        {
            theta *= Mathf.Deg2Rad;
            float cos = Mathf.Cos(theta);
            float sin = Mathf.Sin(theta);
            Vector2 pointOnOrbit = new Vector2(cos, sin) * radius;
            Vector3 targetPosition = new Vector3(pointOnOrbit.x, pointOnOrbit.y, 0);
            // Per-frame blend fractions: speed 2 with a 0.016 s frame closes 0.032 of the
            // remaining gap. Lerp and Slerp clamp the fraction to 1, so a long frame or a high
            // speed lands exactly on the target.
            float deltaMoveLerpSpeed = Time.deltaTime * _moveLerpSpeed;
            float deltaRotationLerpSpeed = Time.deltaTime * _rotationLerpSpeed;
            Vector3 movementPosition = transform.parent.position + targetPosition;
            Quaternion rotationPosition = Quaternion.Euler(0f, 0f, Mathf.Atan2(sin, cos) * Mathf.Rad2Deg);
            _currentPosition = Vector3.Lerp(_currentPosition, movementPosition, deltaMoveLerpSpeed);
            _currentRotation = Quaternion.Slerp(_currentRotation, rotationPosition, deltaRotationLerpSpeed);
            UpdateTransformPositionAndRotation();
        }
    }
}
