/*
 * Runs a timed special attack that spawns familiars through FamiliarManager, makes the player
 * invincible and plays a looping sound. After the duration it kills those same familiars, lifts
 * the invincibility and raises the stop event. The familiar count and duration are read from the
 * current character's special-attack data each time the component is enabled. The loop sound
 * pauses when the game leaves the Playing state and resumes when it returns.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using CalveDex.Pawns;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    /// <summary>
    /// Specific Script for the CallOfThePack prefab. Contains functions that start the Attack and stop it as well as the functions to spawn and kill familiars.
    /// </summary>
    [DisallowMultipleComponent]
    public class CallOfThePack : SpecialAttack
    {
        [Header("Asset Dependencies")]
        [SerializeField] private FamiliarData _familiarData;

        [Header("Local Dependencies")]
        [SerializeField] private AudioSource _attackLoopAudioSource;

        [Header("Events")]
        public UnityEvent OnSpecialAttackStarted;
        public UnityEvent OnSpecialAttackStopped;

        private int _familiarsToSpawnCount;
        private float _duration;

        /// <summary>
        /// This list holds the familiars spawned by the current release, so KillFamiliars removes
        /// only these and then empties the list for the next release.
        /// </summary>
        private readonly List<Familiar> _activeFamiliars = new List<Familiar>();

        private void OnEnable()
        {
            // Effect is a float truncated toward zero, so 3.9 spawns 3 familiars and any value
            // below 1 spawns none.
            _familiarsToSpawnCount = (int)GameplayManager.CurrentCharacterData.CharacterSpecialAttack.Effect;
            _duration = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.EffectValueCondition;
            GameplayManager.Services.GameStateChanged += OnGameStateChanged;
        }

        private void OnDisable()
        {
            // The null check lets this run even when the gameplay manager service no longer
            // exists.
            if (GameplayManager.Services != null)
            {
                GameplayManager.Services.GameStateChanged -= OnGameStateChanged;
            }
        }

        void OnGameStateChanged(GameplayManager.GameplayState newGameState)
        {
            if (newGameState != GameplayManager.GameplayState.Playing)
            {
                _attackLoopAudioSource.Pause();
            }
            else
            {
                _attackLoopAudioSource.UnPause();
            }
        }

        public override void ReleaseSpecialAttack()
        {
            base.ReleaseSpecialAttack();
            StartCoroutine(Co_ReleaseSpecialAttack());
        }

        private IEnumerator Co_ReleaseSpecialAttack()
        {
            StartSpecialAttack();
            yield return new WaitForSeconds(_duration);
            StopSpecialAttack();
        }

        private void StartSpecialAttack()
        {
            SpawnFamiliars();
            GameplayManager.Services.IncrementInvincibilityCounter();
            _attackLoopAudioSource.Play();

            OnSpecialAttackStarted.Invoke();
        }

        private void SpawnFamiliars()
        {
            for (int i = 0; i < _familiarsToSpawnCount; i++)
            {
                Familiar familiar = FamiliarManager.Services.SpawnFamiliar(_familiarData);
                _activeFamiliars.Add(familiar);
            }
        }

        private void StopSpecialAttack()
        {
            // The increment in StartSpecialAttack and the decrement below form a pair, so one full
            // release leaves no net invincibility.
            IsActive = false;
            KillFamiliars();
            GameplayManager.Services.DecrementInvincibilityCounter();

            OnSpecialAttackStopped.Invoke();
        }

        private void KillFamiliars()
        {
            foreach (Familiar familiar in _activeFamiliars)
            {
                FamiliarManager.Services.KillFamiliar(familiar);
            }

            _activeFamiliars.Clear();
        }
    }
}
