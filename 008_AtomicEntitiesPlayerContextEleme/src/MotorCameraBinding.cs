/*
 * Keeps the camera manager following a kinematic motor and, while the motor stands on an
 * attachable rigidbody, binds camera rotation to that rigidbody's transform. Subscribe sets the
 * tracking target and the current source and listens for attach and detach events. Each event
 * moves the binding through SetSource, which holds at most one bound transform in _boundSource.
 * Disabling, destroying or re-initializing unsubscribes and unbinds first, so no rotation binding
 * outlives the component.
 */
using Solbetor.ExtCamera;
using Solbetor.Kinematic.Engine;
using UnityEngine;

namespace AtomicEntities.PlayerContext.Elements
{
    public sealed class MotorCameraBinding : MonoBehaviour
    {
        private YuKiMotor _motor;
        private YuCaCameraManager _cameraManager;
        private Transform _boundSource;

        public void Initialize(YuKiMotor motor, YuCaCameraManager cameraManager)
        {
            // Detaching from the previous motor and camera before replacing them keeps their
            // events and bindings from pointing at this instance.
            Unsubscribe();
            UnbindCurrentSource();

            _motor = motor;
            _cameraManager = cameraManager;

            // When the component is inactive, OnEnable subscribes later instead.
            if (isActiveAndEnabled)
            {
                Subscribe();
            }
        }

        private void OnEnable()
        {
            Subscribe();
        }

        private void OnDisable()
        {
            Unsubscribe();
            UnbindCurrentSource();
        }

        private void OnDestroy()
        {
            Unsubscribe();
            UnbindCurrentSource();
        }

        private void Subscribe()
        {
            if (_motor == null || _cameraManager == null)
            {
                return;
            }

            // Removing before adding keeps a handler from being registered twice when Subscribe
            // runs from both Initialize and OnEnable.
            _motor.OnAttachedRigidbody -= OnAttachedRigidbody;
            _motor.OnDetachedRigidbody -= OnDetachedRigidbody;
            _motor.OnAttachedRigidbody += OnAttachedRigidbody;
            _motor.OnDetachedRigidbody += OnDetachedRigidbody;

            // The tracking target is reset on every enable, so the camera follows the motor's body
            // after a respawn.
            _cameraManager.SetTrackingTarget(_motor.transform);

            var rigidbody = _motor.isActiveAndEnabled ? _motor.AttachedRigidbody : null;
            // Only a rigidbody carrying IYuKiAttachableRigidbody becomes the initial source; a
            // disabled motor starts with none.
            var source = rigidbody != null && rigidbody.TryGetComponent<IYuKiAttachableRigidbody>(out _)
                ? rigidbody.transform
                : null;

            SetSource(source);
        }

        private void Unsubscribe()
        {
            if (_motor == null)
            {
                return;
            }

            _motor.OnAttachedRigidbody -= OnAttachedRigidbody;
            _motor.OnDetachedRigidbody -= OnDetachedRigidbody;
        }

        private void OnAttachedRigidbody(Rigidbody attachedRigidbody)
        {
            // Attach events bind whatever rigidbody they pass; null unbinds.
            SetSource(attachedRigidbody != null ? attachedRigidbody.transform : null);
        }

        private void OnDetachedRigidbody(Rigidbody detachedRigidbody)
        {
            // A detach of any other rigidbody leaves the current binding in place.
            if (detachedRigidbody != null && _boundSource != null &&
                detachedRigidbody.transform == _boundSource)
            {
                SetSource(null);
            }
        }

        private void SetSource(Transform source)
        {
            if (_cameraManager == null || _boundSource == source)
            {
                return;
            }

            UnbindCurrentSource();

            if (source == null)
            {
                return;
            }

            _boundSource = source;
            _cameraManager.BindRotation(
                source,
                YuCaRotationBindingMode.DeltaPerControl);
        }

        private void UnbindCurrentSource()
        {
            if (_cameraManager != null && _boundSource != null)
            {
                _cameraManager.UnbindRotation(_boundSource);
            }

            _boundSource = null;
        }
    }
}
