/*
 * Applies a timed 0.05 attack speed reduction to the shared enemy stat modifier and drains a
 * percent counter each frame on the owner's coroutine. After the drain it restores the speed,
 * waits ImmunityTime and then calls End. Start replaces any running routine. The reduction is
 * applied only while the status is inactive, so a restart during an active run skips it and keeps
 * draining from the current _percent unless Refresh is also called.
 */
using CalveDex.Managers;
using System.Collections;
using UnityEngine;

namespace CalveDex.FlowChart
{
    public class AbeAttackSpeedAfflictionStatus : Status
    {
        #region Stats

        private Coroutine _statusRoutine;
        private float _percent;
        private float _percentIncrement;

        #endregion

        #region Constructors

        public AbeAttackSpeedAfflictionStatus(StatusData data, MonoBehaviour owner)
        {
            _data = data;
            _owner = owner;
        }

        #endregion

        #region Status Methods

        public override void Start()
        {
            if (_statusRoutine != null)
            {
                _owner.StopCoroutine(_statusRoutine);
            }

            _statusRoutine = _owner.StartCoroutine(Co_AbeAttackSpeedAffliciton());
        }

        public override void Reset()
        {
            _percent = 1f;
        }

        /// <summary>
        /// The drain starts at 1 and falls by 1/Duration per second, so with Duration 4 the penalty
        /// lasts about 4 seconds. Time.deltaTime is scaled time, so the countdown stops while the
        /// time scale is 0.
        /// </summary>
        private IEnumerator Co_AbeAttackSpeedAffliciton()
        {
            CharacterData statModifierData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierEnemy);

            if (!_isActive)
            {
                _isActive = true;
                statModifierData.AttackSpeed -= 0.05f;
                Refresh();
            }

            while (_percent > 0)
            {
                _percent -= _percentIncrement * Time.deltaTime;
                yield return null;
            }

            // The speed comes back before the immunity wait, but _isActive stays true until End,
            // so a Start during ImmunityTime skips the deduction.
            statModifierData.AttackSpeed += 0.05f;
            
            yield return new WaitForSeconds(ImmunityTime);

            End();
        }

        public override void End()
        {
            base.End();

            _statusRoutine = null;
            _isActive = false;
        }

        public override void Refresh()
        {
            _percent = 1;
            // With a Duration of 0 the increment becomes float infinity, and the loop then exits
            // after a single frame.
            _percentIncrement = 1f / Duration;
        }

        #endregion
    }
}
