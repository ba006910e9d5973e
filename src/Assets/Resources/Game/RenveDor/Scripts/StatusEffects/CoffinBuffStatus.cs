/*
 * Adds 1.0 movement speed to the coffin stat modifier for Duration seconds and plays the "Coffin"
 * sound at each start. Activate and Deactivate are guarded by _isActive, so the bonus is added at
 * most once and removed only if it was added, in any mix of Start, Refresh and End calls. Refresh
 * removes the bonus and restarts the routine, which resets the timer and replays the sound.
 */
using CalveDex.Managers;
using System.Collections;
using UnityEngine;

namespace CalveDex.FlowChart
{
    public class CoffinBuffStatus : Status
    {
        #region Stats

        private Coroutine _statusRoutine;

        #endregion

        #region Constructors

        public CoffinBuffStatus(StatusData data, MonoBehaviour owner)
        {
            _data = data;
            _owner = owner;
        }

        #endregion Constructors

        #region Status Methods

        public override void Start()
        {
            if (_statusRoutine != null)
            {
                _owner.StopCoroutine(_statusRoutine);
            }

            _statusRoutine = _owner.StartCoroutine(Co_CoffinBuff());
        }

        public override void Refresh()
        {
            Deactivate();
            // Start stops the old routine before its Deactivate can run; the Deactivate above has
            // already removed the bonus, so the new Activate adds it back exactly once.
            Start();
        }

        IEnumerator Co_CoffinBuff()
        {
            AudioManager.Services.PlaySfx("Coffin", AudioManager.Services.OtherSoundEffectsList);

            Activate();
            yield return new WaitForSeconds(Duration);
            Deactivate();
        }

        private void Activate()
        {
            if (_isActive) return;
            _isActive = true;

            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCoffin).MovementSpeed += 1.0f;
        }

        /// <summary>
        /// End does not stop the routine; it removes the bonus if present, and further calls change
        /// nothing.
        /// </summary>
        public override void End()
        {
            Deactivate();
            _statusRoutine = null;
        }

        private void Deactivate()
        {
            if (!_isActive) return;
            _isActive = false;

            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierCoffin).MovementSpeed -= 1.0f;
        }

        #endregion Status Methods
    }
}
