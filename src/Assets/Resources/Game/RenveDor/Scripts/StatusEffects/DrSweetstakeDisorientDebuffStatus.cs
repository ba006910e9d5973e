/*
 * Disorients the player for Duration seconds by incrementing a disorient count on
 * CharacterController and decrementing it afterwards. It then waits ImmunityTime before clearing
 * its own state. Start marks the status active at once and replaces any running routine. Reset and
 * Refresh intentionally do nothing, so a reapplication only takes effect through Start.
 */
using CalveDex.Managers;
using System.Collections;
using UnityEngine;

namespace CalveDex.FlowChart
{
    public class DrSweetStakeDisorientDebuffStatus : Status
    {
        #region Stats

        private Coroutine _statusRoutine;

        #endregion

        #region Constructors

        public DrSweetStakeDisorientDebuffStatus(StatusData data, MonoBehaviour owner)
        {
            _data = data;
            _owner = owner;
        }

        #endregion

        #region Status Methods

        public override void Start()
        {
            // Set before the routine starts, so _isActive covers both the disorient time and the
            // immunity window that follows.
            _isActive = true;

            if (_statusRoutine != null)
            {
                _owner.StopCoroutine(_statusRoutine);
            }

            _statusRoutine = _owner.StartCoroutine(Co_DrSweetStakeDisorientDebuff());
        }

        public override void Reset()
        {
        }

        IEnumerator Co_DrSweetStakeDisorientDebuff()
        {
            CharacterController.Services.IncrementDisorientCount();
            yield return new WaitForSeconds(Duration);
            CharacterController.Services.DecrementDisorientCount();

            // The decrement has already happened, so during this wait the status is still marked
            // active but the player is no longer disoriented by it.
            yield return new WaitForSeconds(ImmunityTime);

            _statusRoutine = null;
            _isActive = false;
        }

        /// <summary>
        /// Clears the handle and the active flag; the count itself is changed only by the
        /// coroutine.
        /// </summary>
        public override void End()
        {
            base.End();

            _statusRoutine = null;
            _isActive = false;
        }

        public override void Refresh()
        {
        }

        #endregion
    }
}
