/*
 * Shows the predicted throw arc of a Carrier's held item while throw force is charged. It binds to
 * one carrier at a time and hides the renderer when charging stops, and on unbind, disable or
 * destroy. In LateUpdate it predicts points from the item's rigidbody and the current force, then
 * passes them with any hit to the renderer.
 */
using System.Collections.Generic;
using UnityEngine;
using Solbetor.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class CarrierTrajectoryPreview : MonoBehaviour
    {
        [SerializeField]
        private YuCoThrowTrajectoryPredictor _predictor = new();

        [SerializeField]
        private YuCoThrowTrajectoryRenderer _renderer;

        /// <summary>
        /// One list, reused every frame, receives the predicted points.
        /// </summary>
        private readonly List<Vector3> _points = new(128);
        private Carrier _carrier;

        public void Install(Carrier carrier)
        {
            // Unbinding first removes the event subscription of any previously bound carrier.
            Unbind();
            _carrier = carrier;
            if (_carrier != null)
            {
                _carrier.OnThrowChargingChanged += OnThrowChargingChanged;
            }
        }

        public void Unbind()
        {
            if (_carrier != null)
            {
                _carrier.OnThrowChargingChanged -= OnThrowChargingChanged;
            }

            _carrier = null;
            _renderer?.Hide();
        }

        private void OnThrowChargingChanged(bool charging)
        {
            if (!charging)
            {
                _renderer?.Hide();
            }
        }

        private void LateUpdate()
        {
            if (_carrier == null || _renderer == null)
            {
                return;
            }

            // The arc stays visible while charging and also while the force is still winding down
            // after aim is released; it hides once the charge is back at zero.
            if (!_carrier.IsCarried || !_carrier.CarriedItem.CanUse
                                    || (!_carrier.IsThrowCharging && _carrier.ThrowChargeNormalized <= 0f))
            {
                _renderer.Hide();
                return;
            }

            Rigidbody reference = _carrier.CarriedItem.Rigidbody;
            if (reference == null)
            {
                _renderer.Hide();
                return;
            }

            Vector3 direction = _carrier.GetThrowDirection();
            float force = Mathf.Max(0f, _carrier.CurrentThrowForce);
            // Force becomes launch velocity by dividing by mass, and gravity is left out when the
            // rigidbody ignores it.
            Vector3 velocity = direction * (force / reference.mass);

            bool blocked = _predictor.Predict(
                reference.worldCenterOfMass, 
                velocity,
                reference.useGravity ? Physics.gravity : Vector3.zero,
                _points,
                out RaycastHit hit);

            _renderer.Show(_points, blocked, hit);
        }

        /// <summary>
        /// Disabling only hides the preview, so it works again once re-enabled; destroy unbinds.
        /// </summary>
        private void OnDisable()
        {
            _renderer?.Hide();
        }

        private void OnDestroy()
        {
            Unbind();
        }
    }
}
