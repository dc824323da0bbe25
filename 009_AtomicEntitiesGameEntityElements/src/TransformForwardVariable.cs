/*
 * Adapts a transform's forward direction to IVariable. Reads return the live transform.forward,
 * and writes assign it, which rotates the transform to face the given direction.
 */
using System;
using Atomic.Elements;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
	[Serializable]
	public sealed class TransformForwardVariable : IVariable<Vector3>
	{
		private readonly Transform _transform;

		public TransformForwardVariable(Transform transform)
		{
			if (transform == null)
			{
				throw new ArgumentNullException(nameof(transform));
			}

			_transform = transform;
		}

		public Vector3 Value
		{
			get => _transform.forward;

			set => _transform.forward = value;
		}

		public Vector3 Invoke() => _transform.forward;
	}
}
