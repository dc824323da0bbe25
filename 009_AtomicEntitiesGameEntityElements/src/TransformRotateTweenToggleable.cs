/*
 * Eases the transform toward the chosen rotation over _duration instead of snapping, with at most
 * one rotation coroutine running at a time.
 */
using System.Collections;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class TransformRotateTweenToggleable : TransformRotateToggleable
    {
        protected override void OnToggle(bool value)
        {
            // A new toggle stops the running tween first so two coroutines never fight; the new
            // one starts from the current, partly rotated angle.
            if (_rotationCoroutine != null)
            {
                StopCoroutine(_rotationCoroutine);
            }
            
            _rotationCoroutine = StartCoroutine(RotateRoutine(value));
        }

        private IEnumerator RotateRoutine(bool value)
        {
            Quaternion startRotation = _toggleTransform.localRotation;
            Quaternion targetRotation = Quaternion.Euler(value ? _trueRotation : _falseRotation);

            float elapsedTime = 0f;

            // With _duration 0 the loop is skipped and the target rotation is applied at once.
            while (elapsedTime < _duration)
            {
                elapsedTime += Time.deltaTime;
                // E.g. with _duration 0.5 and 0.2 s elapsed, t is 0.4; clamping keeps the final
                // frame from overshooting.
                float t = Mathf.Clamp01(elapsedTime / _duration);
                
                _toggleTransform.localRotation = Quaternion.Lerp(startRotation, targetRotation, t);
                yield return null;
            }

            // Sets the exact target after the loop so no interpolation remainder is left.
            _toggleTransform.localRotation = targetRotation;
            _rotationCoroutine = null;
        }

        private void OnDestroy()
        {
            if (_rotationCoroutine != null)
            {
                StopCoroutine(_rotationCoroutine);
                _rotationCoroutine = null;
            }
        }

        [SerializeField, Min(0)] private float _duration = 0.5f;
        private Coroutine _rotationCoroutine;
    }
}
