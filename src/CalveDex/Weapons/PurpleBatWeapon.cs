/*
 * The weapon spawns a separate bat object in Start and, while the game state is Playing, fires
 * bursts of projectiles through that bat on a cooldown. Update adds frame time to the cooldown
 * and, once it reaches its current maximum, starts ShootCoroutine. The coroutine fires the bat's
 * shots spaced in time, then reloads the count, spacing and range from the weapon stats. A
 * landed-projectile bonus can make the next wait HitTimer instead of RechargeTime. A looping
 * attack sound plays or stops with each game state change.
 */
using System.Collections;
using DG.Tweening;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class PurpleBatWeapon : Weapon
    {
        [Header("Asset Dependencies")]
        [SerializeField]
        private PurpleBatObject _purpleBatObjectPrefab;
        
        [Header("Local Dependencies")]
        [SerializeField]
        private Transform _purpleBatObjectOriginTransform;
        
        [SerializeField] // Do NOT use Betweenness Audio Prefab, We need to be able to stop it
        private AudioSource _attackLoopAudioSource;

        private PurpleBatObject _purpleBatObject;
        private SpriteRenderer _parentRenderer;
        
        private float _projectileCount;
        private float _hitTimer;
        private float _range;

        private bool _isDoubleCast;
        private bool _doubleCastActive;

        private void Awake()
        {
            _parentRenderer = CharacterController.Services.CharSpriteRenderer;
        }

        private void OnEnable()
        {
            GameplayManager.Services.GameStateChanged += OnGameStateChanged;
        }

        private void OnGameStateChanged(GameplayManager.GameplayState newGameState)
        {
            if (newGameState == GameplayManager.GameplayState.Playing)
            {
                _attackLoopAudioSource.Play();
                return;
            }

            _attackLoopAudioSource.Stop();
        }

        private void OnDisable()
        {
            // Guards against the manager already being gone when this object is disabled during
            // teardown.
            if (GameplayManager.Services != null)
            {
                GameplayManager.Services.GameStateChanged -= OnGameStateChanged;
            }
        }

        protected virtual void Start()
        {
            // The bat must exist before Update runs, because Update calls it every frame without a
            // null check.
            SpawnBat();
            _projectileCount = ProjectileCount;
            _hitTimer = HitTimer;
            _range = Radius;
        }

        private void SpawnBat()
        {
            _purpleBatObject = Instantiate(_purpleBatObjectPrefab, _purpleBatObjectOriginTransform.position,
                Quaternion.identity);
            _purpleBatObject.Initialize(_purpleBatObjectOriginTransform, transform);
            _purpleBatObject.Owner = this;
        }

        protected virtual void Update()
        {
            var isPlaying = GameplayManager.Services.GameState == GameplayManager.GameplayState.Playing;

            if (!isPlaying)
                return;

            // The bat's flip is set to the opposite of the character sprite's flipX on every
            // playing frame.
            _purpleBatObject.SetFlipX(!_parentRenderer.flipX);

            // Check cooldown
            CooldownCountdown += Time.deltaTime;

            if (CooldownCountdown < CooldownCountdownMax)
                return;

            // Subtract the current cooldown timer with attack cooldown duration
            CooldownCountdown -= CooldownCountdownMax;
            
            // A flag set by an earlier burst makes the next wait HitTimer. It also marks the
            // double cast as active so the burst started here cannot set the flag again. The
            // following trigger then falls back to RechargeTime.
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
            
            StartCoroutine(ShootCoroutine());
        }

        private IEnumerator ShootCoroutine()
        {
            // The bonus is only checked when no double cast is active, so one bonus shortens at
            // most one wait.
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }
            
            for (var i = 0; i < _projectileCount; i++)
            {
                _purpleBatObject.ShootProjectile(_range);

                // No wait follows the last shot. A count of 3 gives three shots with two waits
                // between them.
                if (i < _projectileCount - 1f)
                {
                    yield return new WaitForSeconds(_hitTimer);
                }
            }

            // These values are reloaded after every burst so that stat changes take effect on the
            // next one.
            _projectileCount = ProjectileCount;
            _hitTimer = HitTimer;
            _range = Radius;
        }

        private void OnDrawGizmosSelected()
        {
            if (!Data)
                return;
            
            Gizmos.DrawWireSphere(transform.position, Radius);
        }

        private void OnValidate()
        {
            // When no source is assigned in the Inspector, the editor fills it with an AudioSource
            // from the same GameObject.
            if (!_attackLoopAudioSource)
            {
                _attackLoopAudioSource = GetComponent<AudioSource>();
            }
        }
    }
}
