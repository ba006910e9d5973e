/*
 * Raises TakeDamageMultiplier on the enemy stat modifier by 0.05 and counts a percent down each
 * frame for Duration seconds, then removes the increase. Start is ignored while the status is
 * active, so the effect never stacks. Refresh is called by the coroutine at the start of each run
 * and can also be called from outside; it resets the countdown to full and recomputes its rate
 * from Duration.
 */
using CalveDex.Managers;
using System.Collections;
using UnityEngine;

namespace CalveDex.FlowChart
{
    public class DetectiveAfflictionStatus : Status
    {
        #region Stats

        private float _percent;
        private float _percentIncrement;
        #endregion

        #region Constructors

        public DetectiveAfflictionStatus(StatusData data, MonoBehaviour owner)
        {
            _data = data;
            _owner = owner;
        }

        #endregion

        #region Status Methods

        public override void Start()
        {
            // No coroutine handle is kept, so a running effect is only extended through Refresh,
            // never restarted.
            if (_isActive) return;

            _owner.StartCoroutine(Co_DetectiveAfflictionStatus());
        }

        public override void Refresh()
        {
            _percent = 1f;
            _percentIncrement = 1f / Duration;
        }

        IEnumerator Co_DetectiveAfflictionStatus()
        {
            CharacterData statModifierData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierEnemy);

            _isActive = true;
            // Added and removed within the same run, so each run undoes exactly its own 0.05.
            statModifierData.TakeDamageMultiplier += 0.05f;
            Refresh();

            // For example, a Duration of 5 gives 0.2 per second, about five seconds of scaled
            // time.
            while (_percent > 0)
            {
                _percent -= _percentIncrement * Time.deltaTime;
                yield return null;
            }

            statModifierData.TakeDamageMultiplier -= 0.05f;

            _isActive = false;
        }

        #endregion
    }
}
