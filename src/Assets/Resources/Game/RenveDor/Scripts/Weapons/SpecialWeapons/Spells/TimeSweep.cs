/*
 * Runs a special attack that, once released, enables a damage over time addon for enemies inside
 * this object's trigger. It lasts for a fixed time taken from the current character's
 * EffectValueCondition. On release it plays a looping sound, spawns a cast VFX under the player's
 * center transform and fires OnSpecialAttackStarted. After the duration it disables the addon,
 * clears IsActive, spawns a despawn VFX and fires OnSpecialAttackStopped. Trigger enter and exit
 * add enemies to the addon and remove them, skipping those with dodge. The loop sound pauses and
 * resumes with the gameplay state.
 */
using CalveDex.Managers;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using CalveDex.Weapons;
using Cinemachine;

namespace CalveDex.Weapons
{
    [DisallowMultipleComponent]
    public class TimeSweep : SpecialAttack
    {
        #region Editor

        #region Local Dependencies
        /// <summary>
        /// Disabled in Awake and enabled only during the release window, while the trigger
        /// callbacks keep its enemy list current at all times.
        /// </summary>
        [Header("Local Dependencies")]
        [SerializeField] private DamageOverTimeAddon _damageOverTimeAddon;
        #endregion

        #region VFX Dependencies
        [Header("VFX Dependencies")]
        [SerializeField] private GameObject _castVfxPrefab;
        [SerializeField] private GameObject _despawnVfxPrefab;
        #endregion

        #region Events
        [Header("Events")]
        public UnityEvent OnSpecialAttackStarted;
        public UnityEvent OnSpecialAttackStopped;
        #endregion

        #region Stats

        /// <summary>
        /// Read once in Awake, so changes to the character data made later do not affect this
        /// instance.
        /// </summary>
        private float _duration;
        [SerializeField] private AudioSource _attackLoopAudioSource;
        #endregion

        #region Cached Variables
        /// <summary>
        /// Overwritten by each VFX spawn, so it holds the origin created most recently.
        /// </summary>
        private Transform _OriginTransform;
        private GameObject castVfx;
        private GameObject despawnCastVfx;
        #endregion
        #endregion Editor

        #region Init
        private void Awake()
        {
            _damageOverTimeAddon.enabled = false;
            // GameplayManager.CurrentCharacterData must already be set when this component wakes.
            _duration = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.EffectValueCondition;
            GameplayManager.Services.GameStateChanged += OnGameStateChanged;
            // Requires a GeneralDamageDealer on the same object and gives it a reference back to
            // this attack.
            GetComponent<GeneralDamageDealer>().SpecialAttack = this;
        }
        #endregion

        #region Dispose

        private void OnDisable()
        {
            // The null check covers teardown, when the manager may be gone before this component
            // is disabled.
            if (GameplayManager.Services != null)
            {
                GameplayManager.Services.GameStateChanged -= OnGameStateChanged;
            }
        }

        #endregion
        private void OnGameStateChanged(GameplayManager.GameplayState newGameState) 
        {
            // Every state other than Playing pauses the loop.
            if (newGameState == GameplayManager.GameplayState.Playing) 
            {
                _attackLoopAudioSource.UnPause();
            }  
            else 
            {
                _attackLoopAudioSource.Pause();
            }
        }
      

        #region VFX
        /// <summary>
        /// Each call creates a new empty origin under CenterTransform at local zero, so the effect
        /// follows the player. Any exception is logged and not rethrown.
        /// </summary>
        private void castVFX() 
        {
            try
            {
                GameObject TimeSweepOrigin = new GameObject { name = "TimeSweep Cast Origin" };
                _OriginTransform = TimeSweepOrigin.transform;
                _OriginTransform.SetParent(CharacterController.Services.CenterTransform);
                _OriginTransform.localPosition = Vector3.zero;
                castVfx = Instantiate(_castVfxPrefab, _OriginTransform);
                castVfx.SetActive(true);
            }
            catch 
            {
                Debug.LogError("Error instantiaing TimeSweep Cast Origin object");
            }
        }

        private void despawnVFX() 
        {
            try 
            {
                GameObject TimeSweepOrigin = new GameObject { name = "TimeSweep Despawn Origin" };
                _OriginTransform = TimeSweepOrigin.transform;
                _OriginTransform.SetParent(CharacterController.Services.CenterTransform);
                _OriginTransform.localPosition = Vector3.zero;
                despawnCastVfx = Instantiate(_despawnVfxPrefab, _OriginTransform);
                despawnCastVfx.SetActive(true);
            } 
            catch
            {
                Debug.LogError("Error instantiaing TimeSweep Despawn Origin object");
            }
        }
        #endregion

        #region Spell Methods

        public override void ReleaseSpecialAttack()
        {
            // The base release runs before the coroutine starts.
            base.ReleaseSpecialAttack();

            StartCoroutine(Co_ReleaseSpecialAttack());
        }

        private IEnumerator Co_ReleaseSpecialAttack()
        {
            _damageOverTimeAddon.enabled = true;
            _attackLoopAudioSource.Play();
            castVFX();
            OnSpecialAttackStarted.Invoke();

            // WaitForSeconds uses scaled time, so pausing through the time scale also stretches
            // the attack.
            yield return new WaitForSeconds(_duration);

            _damageOverTimeAddon.enabled = false;
            // IsActive is cleared before the despawn effect and the stop event, so listeners see
            // the attack as already finished.
            IsActive = false;
            despawnVFX();
            OnSpecialAttackStopped.Invoke();
        }

        #endregion

        #region Collisions

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.TryGetComponent(out Enemy enemy))
            {
                if (enemy.hasDodge) return; // prevent enemies with dodge from being auto locked

                _damageOverTimeAddon.AddDamageable(enemy);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.TryGetComponent(out Enemy enemy))
            {
                // Removal does not check dodge, so any enemy leaving the trigger is passed to the
                // addon.
                _damageOverTimeAddon.RemoveDamageable(enemy);
               
            }
        }

        #endregion
    }
}
