/*
 * Places a flail head on a circle around its parent transform in the XY plane, from an angle in
 * degrees and a radius. SetPositionFromAngle snaps straight to that point and turns the object to
 * face outward along the radius. LerpPositionFromAngle eases toward the same target at rates
 * scaled by frame time. Both keep _currentPosition and _currentRotation as running state and then
 * copy them onto the transform, so Start seeds that state before any lerp. OnUpdate instead eases
 * an internal radian angle toward a target angle and places the object at Radius with no rotation.
 */
using UnityEngine;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class PomPomFlailProjectile : Weapon
    {
        [field: SerializeField]
        public Transform RopeAttachmentTransform { get; private set; }

        /// <summary>
        /// Rate used by OnUpdate's LerpAngle; at 1 and 60 fps, each frame closes about 1/60 of the
        /// remaining angular gap.
        /// </summary>
        [SerializeField, Min(0f)]
        private float _thetaDegreesLerpSpeed = 1f;

        [Header("Local Dependencies")]
        
        [Header("Settings")] 
        [SerializeField, Min(0f)]
        private float _moveLerpSpeed = 2f;

        [SerializeField, Min(0f)]
        private float _rotationLerpSpeed = 2f;
        
        /// <summary>
        /// Kept in radians; OnUpdate converts them to degrees so LerpAngle takes the short way
        /// round, e.g. from 350° to 10° through 0° rather than through 180°.
        /// </summary>
        private float _currentTheta;
        private float _targetTheta;
        
        private Transform _transform;
        private Vector3 _currentPosition;
        private Quaternion _currentRotation;

        private void Awake()
        {
            _transform = transform;
        }

        private void Start()
        {
            // Seeding from the real transform keeps the first LerpPositionFromAngle call from
            // easing in from default values.
            _currentPosition = transform.position;
            _currentRotation = transform.rotation;
        }
        
        private void UpdateTransformPositionAndRotation()
        {
            transform.position = _currentPosition;
            transform.rotation = _currentRotation;
        }

        /// <summary>
        /// Needs a parent transform. Example: theta 90, radius 2 gives cos 0 and sin 1, so the
        /// object sits 2 units above the parent, rotated 90° about Z and pointing away from it;
        /// radius 0 leaves it on the parent but still sets the rotation.
        /// </summary>
        public void SetPositionFromAngle(float theta, float radius)
        {
            theta *= Mathf.Deg2Rad;

            var cosValue = Mathf.Cos(theta);
            var sinValue = Mathf.Sin(theta);

            var positionOnCircle = new Vector2(cosValue, sinValue) * radius;
            var offset = new Vector3(positionOnCircle.x, positionOnCircle.y, 0);

            _currentPosition = transform.parent.position + offset;
            // Atan2 of the same sine and cosine gives theta back, normalized to (-180, 180], so
            // the Z rotation matches the angle passed in.
            _currentRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(sinValue, cosValue) * Mathf.Rad2Deg);
            
            UpdateTransformPositionAndRotation();
        }
        
        public void LerpPositionFromAngle(float theta, float radius)
        {
            theta *= Mathf.Deg2Rad;

            var cosValue = Mathf.Cos(theta);
            var sinValue = Mathf.Sin(theta);

            var positionOnCircle = new Vector2(cosValue, sinValue) * radius;
            var offset = new Vector3(positionOnCircle.x, positionOnCircle.y, 0);

            // Vector3.Lerp and Quaternion.Slerp clamp their factor to 1, so a long frame or a high
            // speed snaps to the target instead of overshooting.
            var positionLerp = Time.deltaTime * _moveLerpSpeed;
            var rotationLerp = Time.deltaTime * _rotationLerpSpeed;

            var newPosition = transform.parent.position + offset;
            var newRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(sinValue, cosValue) * Mathf.Rad2Deg);

            _currentPosition = Vector3.Lerp(_currentPosition, newPosition, positionLerp);
            _currentRotation = Quaternion.Slerp(_currentRotation, newRotation, rotationLerp);
            
            UpdateTransformPositionAndRotation();
        }

        public void OnUpdate()
        {
            var currentDegree = _currentTheta * Mathf.Rad2Deg;
            var targetDegree = _targetTheta * Mathf.Rad2Deg;
            
            var smoothDegreeLerp = Mathf.LerpAngle(currentDegree, targetDegree, _thetaDegreesLerpSpeed * Time.deltaTime);
            _currentTheta = smoothDegreeLerp * Mathf.Deg2Rad;

            var cosValue = Mathf.Cos(_currentTheta);
            var sinValue = Mathf.Sin(_currentTheta);

            // Uses the Radius property rather than a parameter; the zero Z in the offset keeps the
            // parent's Z.
            var positionOnCircle = new Vector2(cosValue, sinValue) * Radius;
            var offset = new Vector3(positionOnCircle.x, positionOnCircle.y);
            
            _transform.position = offset + transform.parent.position;
            // Unlike the two angle setters, this path does not turn the object along the radius.
            _transform.rotation = Quaternion.identity;
        }
    }
}
