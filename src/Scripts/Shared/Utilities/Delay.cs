using System;
using System.Collections;
using UnityEngine;

namespace CalveDex.Utilities
{
    public static class Delay
    {
        /// <summary>Runs the action after the given delay (scaled time), on a coroutine of the owner.</summary>
        public static Coroutine RunLater(MonoBehaviour owner, float delay, Action action)
        {
            return owner.StartCoroutine(RunLaterRoutine(delay, action));
        }

        private static IEnumerator RunLaterRoutine(float delay, Action action)
        {
            yield return new WaitForSeconds(delay);

            action();
        }
    }
}
