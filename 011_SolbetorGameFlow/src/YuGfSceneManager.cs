using System;
using System.Collections;
using Solbetor.Core;
using UnityEngine;

namespace Solbetor.GameFlow
{
    /// <summary>
    /// The scene's screen fader: a black overlay over the view, fully opaque until a fade-out
    /// clears it.
    /// </summary>
    public sealed class YuGfSceneManager : YuCoSingletonBase<YuGfSceneManager>
    {
        private float _overlayAlpha = 1f;
        private Coroutine _fade;

        /// <summary>
        /// Clears the overlay over the duration (unscaled time) and then calls onComplete; a new
        /// fade replaces one still running, whose callback is then never called.
        /// </summary>
        public void Fadeout(float duration, Action onComplete)
        {
            if (_fade != null) StopCoroutine(_fade);
            _fade = StartCoroutine(Fade(duration, onComplete));
        }

        private IEnumerator Fade(float duration, Action onComplete)
        {
            var from = _overlayAlpha;
            for (var t = 0f; t < duration; t += Time.unscaledDeltaTime)
            {
                _overlayAlpha = Mathf.Lerp(from, 0f, t / duration);
                yield return null;
            }
            _overlayAlpha = 0f;
            _fade = null;
            onComplete?.Invoke();
        }
    }
}
