/*
 * Tracks invincibility as a counter so that timed post-hit windows and held requests can overlap.
 * The familiar stays invincible while any of them is active.
 */
using System.Collections;
using UnityEngine;

namespace CalveDex.Pawns
{
    [DisallowMultipleComponent]
    public class FamiliarInvincibilityHandler : MonoBehaviour
    {
        private int _invincibilityCounter;

        public bool IsInvincible => _invincibilityCounter > 0;

        public void StartInvincibility(float duration)
        {
            StartCoroutine(Co_StartInvincibility(duration));
        }

        /// <summary>
        /// Overlapping windows stack. Two hits 0.5 s apart with a 1 s duration move the count
        /// through 1, 2, 1, 0, so invincibility lasts until the later window ends.
        /// </summary>
        private IEnumerator Co_StartInvincibility(float duration)
        {
            _invincibilityCounter++;
            yield return new WaitForSeconds(duration);
            _invincibilityCounter--;
        }

        public void IncrementInvincibilityCounter()
        {
            _invincibilityCounter++;
        }

        public void DecrementInvincibilityCounter()
        {
            _invincibilityCounter--;
        }
    }
}
