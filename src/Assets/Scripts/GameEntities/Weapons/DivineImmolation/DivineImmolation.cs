/*
 * Runs a timed damage aura. Enemies entering this object's trigger are registered with a
 * damage-over-time addon and removed on exit. Releasing the attack enables that addon, grants
 * invincibility and plays a looping sound for the duration, then undoes all three and raises the
 * stop event. Awake points the attached damage dealer at this attack, and the loop sound pauses
 * whenever the game leaves the Playing state.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Managers;
using UnityEngine;
using UnityEngine.Events;

namespace CalveDex.Weapons
{
    /// <summary>
    /// Specific Script for the Divine Immolation prefab, handles all trigger and update call for the Divine Immolation effect.
    /// </summary>
    [DisallowMultipleComponent]
    public class DivineImmolation : SpecialAttack
    {
        [SerializeField][Header("Local Dependencies")] private DamageOverTimeAddon _damageOverTimeAddon;

        [Header("Events")]
        public UnityEvent OnSpecialAttackStarted;
        public UnityEvent OnSpecialAttackStopped;

        float _duration;

        [SerializeField] AudioSource _attackLoopAudioSource;

        void Awake()
        {
            // The addon starts disabled and is only enabled inside the release coroutine.
            _damageOverTimeAddon.enabled = false;
            _duration = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.EffectValueCondition;
            GameplayManager.Services.GameStateChanged += OnGameStateChanged;

            GeneralDamageDealer damageDealer = GetComponent<GeneralDamageDealer>();
            damageDealer.SpecialAttack = this;
        }

        void OnDisable()
        {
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

        IEnumerator Co_ReleaseSpecialAttack()
        {
            _damageOverTimeAddon.enabled = true;
            GameplayManager.Services.IncrementInvincibilityCounter();
            _attackLoopAudioSource.Play();

            OnSpecialAttackStarted.Invoke();

            yield return new WaitForSeconds(_duration);
            _damageOverTimeAddon.enabled = false;
            GameplayManager.Services.DecrementInvincibilityCounter();

            IsActive = false;

            OnSpecialAttackStopped.Invoke();
        }

        #region Collision Functions

        void OnTriggerEnter2D(Collider2D other)
        {
            // Enemies are registered even while the addon is disabled, so those already inside the
            // trigger are in its set when a release enables it. Dodging enemies are skipped.
            if (other.TryGetComponent(out Enemy enemy))
            {
                if (enemy.hasDodge) return;

                _damageOverTimeAddon.AddDamageable(enemy);
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            // Removal has no dodge check, so any enemy that leaves is unregistered.
            if (other.TryGetComponent(out Enemy enemy))
            {
                _damageOverTimeAddon.RemoveDamageable(enemy);
            }
        }
        #endregion
    }
}
