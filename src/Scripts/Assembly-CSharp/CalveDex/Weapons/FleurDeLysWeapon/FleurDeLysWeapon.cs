/*
 * Charges a screen-wide strike on a repeating cooldown while gameplay is Playing, with particle
 * effects around the player that speed up as the charge fills. Awake sets the first cooldown and
 * builds the effect hierarchy under the player's center transform. Each Update advances the
 * countdown, updates the charge visuals by fifths of RechargeTime, fires a pre-attack event once
 * per cycle and calls Attack when the countdown completes. Attack damages every enemy on screen
 * and resets the visuals. Setup, the stage updates and the reset share the _unlockVfxPrefabs list
 * and address its entries by position.
 */
using CalveDex.Managers;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    public class FleurDeLysWeapon : Weapon
    {
        [Header("Settings")]
        [SerializeField]
        private float _onBeforeAttackTime = 4f;

        [Header("Asset Dependencies")]
        [SerializeField]
        private Transform[] _onAttackVfxPrefabs;

        [SerializeField]
        private SFXClip _preAttackSfxClip;

        [Header("VFX Dependencies")]
        [SerializeField]
        private ParticleSystem[] _indicatorVfxPrefabs;

        [Header("VFX Impulse Dependencies")]
        [SerializeField]
        private GameObject _fleurVfxPrefab;

        /// <summary>
        /// Filled at runtime with the grandchildren of the spawned effect. Entries 0 to 4 are used
        /// as the orb, the third- and fourth-stage unlocks, the vortex and the charge-up.
        /// </summary>
        [SerializeField]
        private List<GameObject> _unlockVfxPrefabs;

        [SerializeField]
        private ParticleSystem _orbVfxPrefab;

        [SerializeField]
        private ParticleSystem _vortexVfxPrefab;

        [SerializeField]
        private ParticleSystem _chargeUpVfxPrefab;

        [Header("Events")]
        [SerializeField]
        private UnityEvent _onAttack;

        [SerializeField]
        private UnityEvent _preAttackEvent;
        private Transform _fleurObjectOriginTransform;
        private PlayerWeapon _playerWeapon;
        private Weapon _weapon;
        private bool _isDoubleCast;
        private bool _doubleCastActive;
        /// <summary>
        /// Current charge stage, 1 after a reset and up to 5 just before the attack.
        /// </summary>
        private int _speedStage = 1;
        /// <summary>
        /// Holds a countdown value rather than a length: the point where the pre-attack event
        /// fires, which is the cooldown minus a lead time.
        /// </summary>
        private float _preAttackAudioLength;
        /// <summary>
        /// Limits the pre-attack event to one call per cycle.
        /// </summary>
        private bool _preAttackPlayed;

        private void Awake()
        {
            _playerWeapon = GetComponent<PlayerWeapon>();
            _weapon = GetComponent<Weapon>();
            CooldownCountdownMax = RechargeTime;
            // Example: a RechargeTime of 10 and the default 4 make the first pre-attack event fire
            // at countdown 6.
            _preAttackAudioLength = CooldownCountdownMax - _onBeforeAttackTime;
            SpawnFleurVFX();
        }

        private void Update()
        {
            if (GameplayManager.Services.GameState != GameplayManager.GameplayState.Playing) { return; }

            UpdateIndicatorVFX();
            CooldownCountdown += Time.deltaTime;
            if(CooldownCountdown >= _preAttackAudioLength && _preAttackPlayed == false)
            {
                _preAttackPlayed = true;
                _preAttackEvent?.Invoke();
            }

            if (CooldownCountdown >= CooldownCountdownMax)
            {
                // Subtracting carries the overshoot into the next cycle.
                CooldownCountdown -= CooldownCountdownMax;
                // Only the normal branch re-arms the pre-attack event, so the quick follow-up wait
                // of HitTimer doesn't fire it again.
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
                    // Example: a RechargeTime of 10 and a 2.5-second clip make the event fire at
                    // countdown 7.5, one clip length before the attack.
                    _preAttackAudioLength = CooldownCountdownMax - _preAttackSfxClip.Clips[0].length;
                    _preAttackPlayed = false;
                }
                Attack();
            }
        }

        /// <summary>
        /// Builds an empty origin object under the player's center transform and spawns the fleur
        /// effect beneath it, so the effect follows the player. Every grandchild is appended to
        /// _unlockVfxPrefabs after any entries set in the inspector, and then all entries are
        /// hidden. Entries 0, 3 and 4 supply the orb, vortex and charge-up particle systems. Any
        /// exception, such as too few grandchildren, is logged and leaves the rest of the setup
        /// undone.
        /// </summary>
        private void SpawnFleurVFX()
        {
            try
            {
                var emptyGO = new GameObject
                {
                    name = "Fleur Object Origin"
                };

                _fleurObjectOriginTransform = emptyGO.transform;
                _fleurObjectOriginTransform.SetParent(CharacterController.Services.CenterTransform);
                _fleurObjectOriginTransform.localPosition = Vector3.zero;
                Instantiate(_fleurVfxPrefab, _fleurObjectOriginTransform).SetActive(true);
                foreach (var child in _fleurObjectOriginTransform.transform)
                {
                    foreach (var innerChild in ((Transform)child).transform)
                    {
                        _unlockVfxPrefabs.Add(((Transform)innerChild).gameObject);
                    }
                }
                foreach (var prefab in _unlockVfxPrefabs)
                {
                    prefab.SetActive(false);
                }

                _orbVfxPrefab = _unlockVfxPrefabs[0].GetComponent<ParticleSystem>();
                _vortexVfxPrefab = _unlockVfxPrefabs[3].GetComponent<ParticleSystem>();
                _chargeUpVfxPrefab = _unlockVfxPrefabs[4].GetComponent<ParticleSystem>();
            }
            catch
            {
                Debug.LogError("Error instantiaing FleurOrigin object");
            }
        }

        /// <summary>
        /// Stage thresholds are fifths of RechargeTime, even during a follow-up wait. Example: a
        /// RechargeTime of 10 gives 2, 4, 6 and 8, so countdown 7 selects stage 4 (speed 5, orb
        /// 2.5) and 8.5 selects stage 5. Below the first fifth nothing changes, and stage 5 lights
        /// no new entry. Stages 2 to 4 light entries 0, 1 and 2, plus 3 and 4 when evolved, and
        /// these stay lit until ResetIndicatorVFX.
        /// </summary>
        private void UpdateIndicatorVFX()
        {
            var fifthCooldown = RechargeTime / 5;
            var twoFifthsCooldown = fifthCooldown + fifthCooldown;
            var threeFifthsCoolDown = twoFifthsCooldown + fifthCooldown;
            var timeToUpdateSpeed = RechargeTime - fifthCooldown;

            if (CooldownCountdown >= timeToUpdateSpeed)
            {
                UpdateSpeedVFX(10f, 5f);
                _speedStage = 5;
                return;
            }

            if (CooldownCountdown >= threeFifthsCoolDown)
            {
                UpdateSpeedVFX(5f, 2.5f);
                _speedStage = 4;
                // Index failures in these stage blocks are ignored so that the per-frame update
                // carries on.
                try
                {
                    _unlockVfxPrefabs[2].SetActive(true);
                }
                catch { }
            }
            else if (CooldownCountdown >= twoFifthsCooldown)
            {
                UpdateSpeedVFX(4f, 1f);
                _speedStage = 3;
                try
                {
                    _unlockVfxPrefabs[1].SetActive(true);
                }
                catch { }

            }
            else if (CooldownCountdown >= fifthCooldown)
            {
                UpdateSpeedVFX(2f, 0.5f);
                _speedStage = 2;
                try
                {
                    _unlockVfxPrefabs[0].SetActive(true);
                    if (_weapon.IsEvolved)
                    {
                        _unlockVfxPrefabs[3].SetActive(true);
                        _unlockVfxPrefabs[4].SetActive(true);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Indicator effects run at newSpeed, the vortex at a twentieth of it, and the orb and
        /// charge-up at orbSpeed.
        /// </summary>
        private void UpdateSpeedVFX(float newSpeed, float orbSpeed)
        {
            foreach (var indicatorVfx in _indicatorVfxPrefabs)
            {
                var vfxMain = indicatorVfx.main;
                vfxMain.simulationSpeed = newSpeed;
            }
            var orbVfxMain = _orbVfxPrefab.main;
            orbVfxMain.simulationSpeed = orbSpeed;
            var vortexVfxMain = _vortexVfxPrefab.main;
            vortexVfxMain.simulationSpeed = newSpeed * 0.05f;
            var chargeUpVfxMain = _chargeUpVfxPrefab.main;
            chargeUpVfxMain.simulationSpeed = orbSpeed;
        }

        /// <summary>
        /// Returns every effect to its stage 1 speed and hides entries 0 to 4, which SpawnFleurVFX
        /// must have filled.
        /// </summary>
        private void ResetIndicatorVFX()
        {
            foreach (var indicatorVfx in _indicatorVfxPrefabs)
            {
                var vfxMain = indicatorVfx.main;
                vfxMain.simulationSpeed = 1;
            }
            _speedStage = 1;
            var orbVfxMain = _orbVfxPrefab.main;
            orbVfxMain.simulationSpeed = 0.5f;
            var vortexVfxMain = _vortexVfxPrefab.main;
            vortexVfxMain.simulationSpeed = 0.5f;
            var chargeUpVfxMain = _chargeUpVfxPrefab.main;
            chargeUpVfxMain.simulationSpeed = 1;
            _unlockVfxPrefabs[0].SetActive(false);
            _unlockVfxPrefabs[1].SetActive(false);
            _unlockVfxPrefabs[2].SetActive(false);
            _unlockVfxPrefabs[3].SetActive(false);
            _unlockVfxPrefabs[4].SetActive(false);
        }

        [ContextMenu("Force Attack")]
        private void Attack()
        {
            if (SuccessfullyLandedProjectileBonus() && !_doubleCastActive)
            {
                _isDoubleCast = !_isDoubleCast;
            }

            _onAttack?.Invoke();
            // Picks the burst effect by weapon level: Level 1 uses element 0, so the array needs
            // at least Level entries.
            Instantiate(_onAttackVfxPrefabs[Level - 1], transform.position, Quaternion.identity);
            ResetIndicatorVFX();

            // Iterates a list that is built before any damage is dealt.
            foreach (var enemy in DamageableHelper.FindAllEnemiesInScreen().ToList())
            {
                // When the weapon is evolved, each enemy's ExtraExpChance rises by 0.03 only while
                // this hit is applied, and is lowered again right after.
                var activatedEvolutionEffect = TryActivateEvolutionEffect(enemy);
                _playerWeapon.HitDamageable(enemy, 0, 1f);
                if (activatedEvolutionEffect)
                {
                    TryDeactivateEvolutionEffect(enemy);
                }
            }
        }

        private bool TryActivateEvolutionEffect(Enemy enemy)
        {
            if (!IsEvolved){ return false; }
            enemy.ExtraExpChance += 0.03f;
            return true;
        }

        private void TryDeactivateEvolutionEffect(Enemy enemy)
        {
            enemy.ExtraExpChance -= 0.03f;
        }

        private void OnDestroy()
        {
            // Removes the effect hierarchy built in SpawnFleurVFX. It sits under the player and
            // not under this weapon, so it would otherwise stay behind.
            if (_fleurObjectOriginTransform == null)
            {
                return;
            }
            var fleurObject = _fleurObjectOriginTransform.gameObject;
            if (fleurObject != null)
            {
                Destroy(fleurObject);
            }
        }
    }
}
