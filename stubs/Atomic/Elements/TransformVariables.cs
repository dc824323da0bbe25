// Stand-in for Atomic.Elements' transform variables: a transform's position, rotation and scale read and written as variables.
using System;
using UnityEngine;

namespace Atomic.Elements
{
    [Serializable]
    public class TransformPositionVariable : IVariable<Vector3>
    {
        [SerializeField] private Transform _transform;

        public TransformPositionVariable(Transform transform) => _transform = transform;
        public Vector3 Value { get => _transform.position; set => _transform.position = value; }
        public Vector3 Invoke() => Value;
    }

    [Serializable]
    public class TransformRotationVariable : IVariable<Quaternion>
    {
        [SerializeField] private Transform _transform;

        public TransformRotationVariable(Transform transform) => _transform = transform;
        public Quaternion Value { get => _transform.rotation; set => _transform.rotation = value; }
        public Quaternion Invoke() => Value;
    }

    [Serializable]
    public class TransformScaleVariable : IVariable<Vector3>
    {
        [SerializeField] private Transform _transform;

        public TransformScaleVariable(Transform transform) => _transform = transform;
        public Vector3 Value { get => _transform.localScale; set => _transform.localScale = value; }
        public Vector3 Invoke() => Value;
    }
}
