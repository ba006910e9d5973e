/*
 * Places an object on a circle around its parent's position from an angle in degrees, either at
 * once or by easing toward that spot on each call. Both paths write the cached position and
 * rotation first and then copy them to the transform, so the cache is the starting point for the
 * next lerp.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    public class VitalHitsProjectile : Weapon
    {
        [field: Header("Local Dependencies")]
        [field: SerializeField]
        public Transform RopeAttachmentTransform { get; private set; }
    
        /// <summary>
        /// SetPositionFromAngle adds this to the Z rotation; VitalHitsWeapon also reads it when
        /// rotating its damage colliders.
        /// </summary>
        [SerializeField]
        [Range(0, 360)]
        private float _addedRotationZ;

        [Header("Settings")]
        [Min(0)]
        [SerializeField]
        private float _moveLerpSpeed = 2;
        [SerializeField]
        [Min(0)]
        private float _rotationLerpSpeed = 2;
    
        public float AddedRotationZ => _addedRotationZ;

        private Vector3 _currentPosition;
        private Quaternion _currentRotation;
    
        /// <summary>
        /// Seeds the cache from the placed transform so the first lerp starts where the object
        /// already is.
        /// </summary>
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
        /// The offset is in world axes and is not rotated by the parent. Example: theta 450 and
        /// radius 2 give offset (0, 2) and a Z rotation of 90 + AddedRotationZ, because Atan2 folds
        /// the angle into -180..180.
        /// </summary>
        public void SetPositionFromAngle(float theta, float radius)
        {
            theta = theta * Mathf.Deg2Rad;

            var cos = Mathf.Cos(theta);
            var sin = Mathf.Sin(theta);
            var vector = new Vector2(cos, sin) * radius;
            var endPosition = new Vector3(vector.x, vector.y, 0);
            var endRotation = Quaternion.Euler(0, 0, Mathf.Atan2(sin, cos) * Mathf.Rad2Deg + AddedRotationZ);

            _currentPosition = transform.parent.position + endPosition;
            _currentRotation = endRotation;
        
            UpdateTransformPositionAndRotation();
        }
        
        /// <summary>
        /// Each call closes a fraction Time.deltaTime * speed of the remaining gap: speed 2 at 0.02
        /// s closes 4%. Lerp and Slerp clamp that fraction at 1, so a long frame snaps to the
        /// target. Unlike SetPositionFromAngle, this path adds no AddedRotationZ.
        /// </summary>
        public void LerpPositionFromAngle(float theta, float radius)
        {
            theta = theta * Mathf.Deg2Rad;

            var cos = Mathf.Cos(theta);
            var sin = Mathf.Sin(theta);
            var vector = new Vector2(cos, sin) * radius;
            var endPosition = new Vector3(vector.x, vector.y, 0);
            var moveLerpTIntermediate = Time.deltaTime * _moveLerpSpeed;
            var rotationLerpTIntermediate = Time.deltaTime * _rotationLerpSpeed;
            var endPositionFinal = transform.parent.position + endPosition;
            var endRotationFinal = Quaternion.Euler(0, 0, Mathf.Atan2(sin, cos) * Mathf.Rad2Deg);

            _currentPosition = Vector3.Lerp(_currentPosition, endPositionFinal, moveLerpTIntermediate);
            _currentRotation = Quaternion.Slerp(_currentRotation, endRotationFinal, rotationLerpTIntermediate);
            
            UpdateTransformPositionAndRotation();
        }
    }
}
