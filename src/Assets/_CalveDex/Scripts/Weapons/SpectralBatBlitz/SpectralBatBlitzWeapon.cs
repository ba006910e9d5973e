/*
 * A weapon that, on Start, spawns one bat object at an origin point, raises the weapon max-health
 * modifier and heals by the same amount, and then fires bursts of projectiles through that bat
 * while gameplay is in the Playing state. Update fills a cooldown; each time it completes,
 * ShootCoroutine fires _projectileCount shots spaced by _hitTimer. When
 * SuccessfullyLandedProjectileBonus returns true, the next gap is shortened once. The looping
 * attack sound starts and stops with game state changes.
 */
using System.Collections;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class SpectralBatBlitzWeapon : Weapon
    {
        [Header("Settings")]
        [SerializeField] private float _maxHealth = 30;
        
        [Header("Asset Dependencies")]
        [SerializeField] private SpectralBatBlitzObject _purpleBatObjectPrefab;
        
        [Header("Local Dependencies")]
        [SerializeField] private Transform _purpleBatObjectOriginTransform;
        [SerializeField] private AudioSource _attackLoopAudioSource;

        [Header("Events")]
        [SerializeField] private UnityEvent onEffectApplied;

        private float _durationTimer;
        private SpectralBatBlitzObject _purpleBatObject;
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
            }
            else
            {
                _attackLoopAudioSource.Stop();
            }
        }

        private void OnDisable()
        {
            // Services can be null by the time this is disabled, so unsubscribing is guarded.
            if (GameplayManager.Services != null)
            {
                GameplayManager.Services.GameStateChanged -= OnGameStateChanged;
            }
        }

        protected void Start()
        {
            SpawnBat();
            ApplyEffect();
            // These are snapshots taken after ApplyEffect. A running burst uses them and refreshes
            // them only when it ends, so stat changes mid-burst don't alter that burst.
            _projectileCount = ProjectileCount;
            _hitTimer = HitTimer;
            _range = Radius;
        }

        private void SpawnBat()
        {
            _purpleBatObject = Instantiate(_purpleBatObjectPrefab, 
                _purpleBatObjectOriginTransform.position, Quaternion.identity);
            _purpleBatObject.Initialize(_purpleBatObjectOriginTransform, transform);
            _purpleBatObject.Owner = this;
        }

        protected void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing)
            {
                return;
            }

            CooldownCountdown += Time.deltaTime;
            if (CooldownCountdown < CooldownCountdownMax)
            {
                return;
            }

            // Subtracting keeps any overshoot: with a max of 2 and a countdown of 2.1, the next
            // cycle starts at 0.1.
            CooldownCountdown -= CooldownCountdownMax;
            
            
            // If the previous burst armed a double cast, this burst runs with _doubleCastActive
            // set so it can't re-arm, and the next burst follows HitTimer later instead of
            // RechargeTime. With RechargeTime 3 and HitTimer 0.5, the gaps run 3, 3, 0.5, 3.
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

        private void ApplyEffect()
        {
            // Healing by the same amount fills the added health instead of leaving it empty.
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierWeapon).MaxHealth += _maxHealth;
            GameplayManager.Services.AddHp(_maxHealth);
            onEffectApplied?.Invoke();
        }

        private IEnumerator ShootCoroutine()
        {
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                // The else branch in Update has just cleared _isDoubleCast, so this toggle sets
                // it.
                _isDoubleCast = !_isDoubleCast;
            }

            for (int i = 0; i < _projectileCount; i++)
            {
                _purpleBatObject.ShootProjectile(_range);

                // There is no wait after the last shot: 3 projectiles give 2 waits.
                if (i < _projectileCount - 1)
                {
                    yield return new WaitForSeconds(_hitTimer);
                }
            }
            
            _projectileCount = ProjectileCount;
            _hitTimer = HitTimer;
            _range = Radius;
        }

        private void OnDrawGizmosSelected()
        {
            if (Data == null)
            {
                return;
            }
            
            Gizmos.DrawWireSphere(transform.position, Radius);
        }

        private void OnValidate()
        {
            // Fills the audio source from this GameObject when none is assigned in the editor.
            if (_attackLoopAudioSource == null)
            {
                _attackLoopAudioSource = GetComponent<AudioSource>();
            }
        }
    }
}
