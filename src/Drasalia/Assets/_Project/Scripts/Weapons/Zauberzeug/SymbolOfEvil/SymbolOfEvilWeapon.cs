/*
 * Places a series of symbol circles at _projectileSpawnTransform each time the cooldown elapses,
 * one every _hitTimer seconds. While the player stands in at least one circle, it grants an armor
 * bonus. The bonus applies only once the weapon is evolved, and a level-up re-checks it, so
 * evolving while already inside a circle turns it on. The projectile count and spacing are
 * snapshots taken at Start and refreshed after each burst. The circles report entry, exit and
 * destruction through the two public methods and the destroy callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class SymbolOfEvilWeapon : Weapon
    {
        [Header("Settings")]
        [SerializeField] private float _armorBuffWhenStandingInsideCircle = 5;
        
        [Header("Asset Dependencies")]
        [SerializeField] private SymbolOfEvilProjectile _symbolOfEvilProjectilePrefab;
        [Header("Local Dependencies")]
        [SerializeField] private Transform _projectileSpawnTransform;

        [Header("Events")]
        [SerializeField, Tooltip("Called only once.")] private UnityEvent _onAttack;
        [SerializeField, Tooltip("Called for each projectile.")] private UnityEvent _onProjectileShot;

        private readonly HashSet<SymbolOfEvilProjectile> _activeProjectiles = new HashSet<SymbolOfEvilProjectile>();
        private readonly HashSet<SymbolOfEvilProjectile> _playerInsideProjectiles = new HashSet<SymbolOfEvilProjectile>();

        private WeaponLevelingVisualsAddon _visualsAddon;
        
        private bool _isDoubleCast;
        private bool _doubleCastActive;

        /// <summary>
        /// Snapshots of ProjectileCount and HitTimer that the running burst uses.
        /// </summary>
        private int _projectileCount;
        private float _hitTimer;

        private bool _isArmorBuffInEffect;
        
        private void Awake()
        {
            _visualsAddon = GetComponent<WeaponLevelingVisualsAddon>();
        }

        private void OnEnable()
        {
            // Subscribed here and removed in OnDisable, so a disabled weapon does not react to
            // level-ups.
            Data.LeveledUp += OnLeveledUp;
        }

        private void Start()
        {
            CooldownCountdownMax = RechargeTime;
            
            _projectileCount = ProjectileCount;
            _hitTimer = HitTimer;

            // The visuals start hidden and are shown only while the buff is active.
            _visualsAddon.CurrentVisuals.SetActive(false);
        }

        private void Update()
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
            
            // Each firing starts its own coroutine. When the wait is shorter than a burst, such as
            // a double-cast wait of HitTimer against several circles spaced HitTimer apart, two
            // bursts run at once.
            StartCoroutine(Attack());
        }

        private IEnumerator Attack()
        {
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }
            
            _onAttack.Invoke();

            for (var i = 0 ; i < _projectileCount ; i++)
            {
                var projectile = Instantiate(_symbolOfEvilProjectilePrefab, _projectileSpawnTransform.position, Quaternion.identity);
                projectile.Initialize(OnProjectileDestroyed, this, _visualsAddon.CurrentVisuals);
                projectile.Owner = this;
                
                _activeProjectiles.Add(projectile);
                
                _onProjectileShot?.Invoke();
                // Waits after every circle, including the last, so the refresh below runs
                // _hitTimer after the final spawn.
                yield return new WaitForSeconds(_hitTimer);
            }

            // Refreshed only after the burst ends, so a level-up during the burst does not change
            // its count or spacing.
            _projectileCount = ProjectileCount;
            _hitTimer = HitTimer;
        }
        
        public void AddPlayerInsideProjectile(SymbolOfEvilProjectile projectile)
        {
            _playerInsideProjectiles.Add(projectile);
            
            TryActivateArmorBuff();
        }

        public void RemovePlayerInsideProjectile(SymbolOfEvilProjectile projectile)
        {
            _playerInsideProjectiles.Remove(projectile);
            
            TryDeactivateArmorBuff();
        }

        private void OnLeveledUp(int level)
        {
            // A level-up may make IsEvolved true, so the buff is re-checked for a player who is
            // already standing in a circle.
            TryActivateArmorBuff();
        }

        private void TryActivateArmorBuff()
        {
            // All three conditions must hold: the weapon is evolved, the player is inside at least
            // one circle, and the buff is not yet applied. This keeps the bonus added at most
            // once.
            if (IsEvolved
                && _playerInsideProjectiles.Count >= 1
                && !_isArmorBuffInEffect)
            {
                ActivateArmorBuff();
            }
        }

        private void ActivateArmorBuff()
        {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierWeapon).Armor += _armorBuffWhenStandingInsideCircle;
            
            _visualsAddon.CurrentVisuals.SetActive(true);
            
            _isArmorBuffInEffect = true;
        }
        
        private void TryDeactivateArmorBuff()
        {
            // Does not test IsEvolved. Because _isArmorBuffInEffect is set only by
            // ActivateArmorBuff, removal always undoes an earlier activation.
            if (_playerInsideProjectiles.Count > 0
                || !_isArmorBuffInEffect)
            {
                return;
            }
            
            DeactivateArmorBuff();
        }

        private void DeactivateArmorBuff()
        {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierWeapon).Armor -= _armorBuffWhenStandingInsideCircle;
            
            _visualsAddon.CurrentVisuals.SetActive(false);
            
            _isArmorBuffInEffect = false;
        }
        
        /// <summary>
        /// A circle destroyed under the player counts as the player leaving it.
        /// </summary>
        private void OnProjectileDestroyed(SymbolOfEvilProjectile projectile)
        {
            _activeProjectiles.Remove(projectile);
            RemovePlayerInsideProjectile(projectile);
        }

        private void OnDisable()
        {
            Data.LeveledUp -= OnLeveledUp;
        }

        private void OnDestroy()
        {
            // Iterates over a ToList copy, since OnProjectileDestroyed removes entries from
            // _activeProjectiles.
            foreach (var fractal in _activeProjectiles.ToList())
            {
                Destroy(fractal.gameObject);
            }
        }
    }
}
