/*
 * Keeps a bat companion trailing an origin transform and fires bolts from it. Initialize must
 * supply the origin and player transforms before Update runs. On each playing frame the object
 * eases toward the origin and bobs the child bat, and it destroys itself once the origin is gone.
 * ShootProjectile aims a new bolt at the nearest enemy within range, or along the player's right
 * if none is found, and briefly hides the bat and its smoke.
 */
using CalveDex.Managers;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class SpectralBatBlitzObject : Weapon
    {
        [SerializeField, Header("Assets")] SpectralBatBlitzProjectile _purpleBatProjectilePrefab;

        [SerializeField, Header("Local Objects")] Transform _batTransform;
        [SerializeField] GameObject _batSmokeGO;

        [SerializeField, Header("Events")] UnityEvent _onProjectileShot;

        [Header("Settings")]
        [Tooltip("How fast it moves to the origin transform (PurpleBatObjectOrigin)")]
        [SerializeField] float _movementSpeed = 1f;
        [Tooltip("How fast is the sideways motion")]
        [SerializeField] float _flyingAnimationSpeedX = 1f;
        [SerializeField][Tooltip("How fast is the up & down motion")] float _flyingAnimationSpeedY = 1f;
        [Tooltip("How far it goes sideways")]
        [SerializeField] float _flyingAnimationScaleX = 0.1f;
        [Tooltip("How far it goes up & down")]
        [SerializeField] float _flyingAnimationScaleY = 0.1f;
        [Tooltip("How long does it go invisible when it shoots")]
        [SerializeField] float _onShootDissapearTime = 0.1f;

        private Transform _originTransform;
        private Transform _playerTransform;

        /// <summary>
        /// Captured in Awake, so SetFlipX always mirrors the original scale rather than an already
        /// flipped one.
        /// </summary>
        private Vector3 _batCachedScale;

        Coroutine _hideBatRoutine;

        private void Awake()
        {
            _batCachedScale = _batTransform.localScale;
        }

        public void Initialize(Transform originTransform, Transform playerTransform)
        {
            _originTransform = originTransform;
            _playerTransform = playerTransform;
            transform.position = originTransform.position;
        }

        void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
                return;
            
            // Transform's overloaded null check is also true for a destroyed origin, which ends
            // this bat.
            if (_originTransform != null)
            {
                UpdateMovement();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void ShootProjectile(float range)
        {
            var enemy =
                DamageableHelper.FindClosestEnemyInCircle(transform.position, range);
            var position = transform.position;

            var blitz = Instantiate(_purpleBatProjectilePrefab, position, Quaternion.identity);
            blitz.Owner = Owner;

            //  hide bat for a duration
            if (_hideBatRoutine != null) StopCoroutine(_hideBatRoutine);
            // Stopping the earlier hide routine first means rapid shots keep the bat hidden until
            // _onShootDissapearTime after the latest shot.
            _hideBatRoutine = StartCoroutine(HideBat());

            //  initialize blitz
            if (enemy)
            {
                //  targeting an enemy
                var enemyDirection = (Vector2)(enemy.CenterPosition - position);
                var shootDir = enemyDirection.normalized;
                // Set before the projectile's Start runs on the next frame; Start reads the
                // direction to set the velocity.
                blitz.Initialize(shootDir);
            }
            else
            {
                //  not targeting an enemy
                var shootDir = (Vector2)_playerTransform.right;
                blitz.Initialize(shootDir);
            }
            
            _onProjectileShot.Invoke();
        }

        void UpdateMovement()
        {
            var targetPos = _originTransform.position;
            // A factor of speed × deltaTime closes a fixed fraction of the gap each frame: speed 5
            // at 0.02 s moves 10% of the remaining distance, so the bat slows as it nears the
            // origin.
            var newPosition = Vector3.Lerp(transform.position, targetPos, _movementSpeed * Time.deltaTime);
            transform.position = newPosition;

            //  flying motion
            var xOffset = Mathf.Cos(Time.time * _flyingAnimationSpeedX) * _flyingAnimationScaleX;
            var yOffset = Mathf.Sin(Time.time * _flyingAnimationSpeedY) * _flyingAnimationScaleY;
            Vector3 dir = new(xOffset, yOffset, 0);
            // The bob goes on the child bat, so it doesn't disturb the parent's easing; with equal
            // speeds and both scales 0.1 the bat circles at radius 0.1.
            _batTransform.localPosition = dir;
        }

        IEnumerator HideBat()
        {
            _batTransform.gameObject.SetActive(false);
            _batSmokeGO.SetActive(false);
            yield return new WaitForSeconds(_onShootDissapearTime);
            _batTransform.gameObject.SetActive(true);
            _batSmokeGO.SetActive(true);
        }

        public void SetFlipX(bool value)
        {
            _batTransform.localScale = new Vector3(
                value ? -_batCachedScale.x : _batCachedScale.x,
                _batCachedScale.y,
                _batCachedScale.z);
        }
    }
}
