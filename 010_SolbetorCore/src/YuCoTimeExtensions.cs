using System;
using System.Collections;
using UnityEngine;

namespace Solbetor.Core
{
    public static class YuCoTimeExtensions
    {
        /// <summary>
        /// Elapsed seconds as minutes and whole seconds, e.g. 65.5 gives "01:05".
        /// </summary>
        public static string ExtFormatTimeElapsed(this float seconds)
        {
            var total = Mathf.FloorToInt(seconds);
            return $"{total / 60:00}:{total % 60:00}";
        }

        /// <summary>
        /// Runs the action after the delay (scaled time), on the behaviour's coroutines.
        /// </summary>
        public static Coroutine ExtCoroutineActionDelay(this MonoBehaviour behaviour, Action action, float delay)
        {
            return behaviour.StartCoroutine(ActionDelay(action, delay));
        }

        private static IEnumerator ActionDelay(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            action();
        }
    }
}
