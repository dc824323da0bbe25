/*
 * Snaps a transform's local Euler angles to one of two inspector rotations, chosen by the toggle
 * value, on every change and on enable.
 */
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public class TransformRotateToggleable : Toggleable
    {
        protected override void OnToggle(bool value)
        {
            _toggleTransform.localEulerAngles = value ? _trueRotation : _falseRotation;
        }

        [SerializeField] protected Transform _toggleTransform;
        [SerializeField] protected Vector3 _trueRotation;
        [SerializeField] protected Vector3 _falseRotation;
    }
}
