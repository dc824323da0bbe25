/*
 * Registers a transform's GameObject and the Transform itself on the entity, then wraps the
 * transform in forward, position, rotation and scale variables. It is a plain serializable helper
 * that TransformInstaller calls, not an installer itself.
 */
using System;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
	[Serializable]
	public sealed class TransformElementsInstaller
	{
		public void Install(IGameEntity entity, Transform transform)
		{
			entity.AddGameObject(transform.gameObject);
			entity.AddTransform(transform);
			entity.AddTransformForward(new TransformForwardVariable(transform));
			entity.AddTransformPosition(new Atomic.Elements.TransformPositionVariable(transform));
			entity.AddTransformRotation(new Atomic.Elements.TransformRotationVariable(transform));
			entity.AddTransformScale(new Atomic.Elements.TransformScaleVariable(transform));
		}
	}
}
