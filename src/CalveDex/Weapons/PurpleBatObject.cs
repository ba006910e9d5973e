/*
 * Drives a companion bat that follows an origin transform and fires projectiles for its weapon.
 * Initialize must run after spawning: it gives the bat the origin to follow and the player
 * transform used as a fallback aim. While playing, Update eases the bat toward the origin and adds
 * a hover wobble to its sprite child. The bat destroys itself once the origin is gone.
 * ShootProjectile aims at the closest enemy in range, or along the player's right vector, and
 * passes on the bat's Owner.
 */
using DG.Tweening;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class PurpleBatObject : Weapon
    {
        [Header("Assets")] 
        [SerializeField] 
        private PurpleBatProjectile _purpleBatProjectilePrefab;

        [Header("Local Objects")] 
        [SerializeField] 
        private SpriteRenderer _spriteRenderer;

        [Header("Events")] 
        [SerializeField] 
        private UnityEvent _onProjectileShot;

        [Header("Settings")] 
        [Tooltip("How fast it moves to the origin transform (PurpleBatObjectOrigin)")]
        [SerializeField] 
        private float _movementSpeed = 1.0f;
        [Tooltip("How fast is the sideways motion")]
        [SerializeField] 
        private float _flyingAnimationSpeedX = 1.0f;
        [Tooltip("How fast is the up & down motion")]
        [SerializeField] 
        private float _flyingAnimationSpeedY = 1.0f;
        [Tooltip("How far it goes sideways")]
        [SerializeField] 
        private float _flyingAnimationScaleX = 0.1f;
        [Tooltip("How far it goes up & down")]
        [SerializeField] 
        private float _flyingAnimationScaleY = 0.1f;
        
        private Transform _originTransform;
        private Transform _playerTransform;

        public void Initialize(Transform originTransform, Transform playerTransform)
        {
            _originTransform = originTransform;
            _playerTransform = playerTransform;
            transform.position = originTransform.position;
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
                return;
            
            // Unity's bool check is false once the origin object is destroyed, so the bat removes
            // itself when its anchor goes away.
            if (_originTransform)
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
            var damageableInCircle = DamageableHelper.FindClosestEnemyInCircle(transform.position, range);

            var shootPosition = transform.position;
            var bat = Instantiate(_purpleBatProjectilePrefab, shootPosition, Quaternion.identity);
            // The projectile receives this object's Owner, not the bat itself.
            bat.Owner = Owner;
            
            if (damageableInCircle)
            {
                // Assigning to Vector2 drops any Z difference before normalizing, so the
                // projectile gets a unit direction in the XY plane.
                Vector2 shootDir = damageableInCircle.CenterPosition - shootPosition;
                var shootDirectionNormal = shootDir.normalized;
                bat.Initialize(shootDirectionNormal);
            }
            else
            {
                // With no enemy in range the bat fires along the player's right vector, which is
                // already unit length.
                bat.Initialize(_playerTransform.right);
            }

            _onProjectileShot.Invoke();
        }

        private void UpdateMovement()
        {
            var originTransform = _originTransform.position;
            // The factor speed × deltaTime closes that share of the gap each frame, e.g. speed 1
            // at 60 fps covers about 1/60 of the remaining distance, so the bat eases in rather
            // than moving at a fixed speed.
            var newPosition = Vector3.Lerp(transform.position, originTransform, _movementSpeed * Time.deltaTime);
            transform.position = newPosition;

            // Computed from Time.time and written to the sprite's local position, so the wobble
            // never builds up and leaves the root's follow position alone.
            var flyingMovement = new Vector3(
                Mathf.Cos(Time.time * _flyingAnimationSpeedX) * _flyingAnimationScaleX,
                Mathf.Sin(Time.time * _flyingAnimationSpeedY) * _flyingAnimationScaleY,
                0f
            );

            _spriteRenderer.transform.localPosition = flyingMovement;
        }

        public void SetFlipX(bool value)
        {
            _spriteRenderer.flipX = value;
        }

        private void OnValidate()
        {
            if (!_spriteRenderer)
            {
                // Fills in the renderer from children in the editor when it is left empty,
                // including inactive children.
                _spriteRenderer = GetComponentInChildren<SpriteRenderer>(includeInactive: true);
            }
        }
    }
}
