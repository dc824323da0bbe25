/*
 * Passes the Transform assigned in the inspector, which may differ from this component's own, to
 * the shared element installer.
 */
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
	public sealed class TransformInstaller : SceneGameEntityInstaller
	{
		[SerializeField] private Transform _transform;
		[SerializeField] private TransformElementsInstaller _elements;

		public override void Install(IGameEntity entity)
		{
			_elements.Install(entity, _transform);
		}
	}
}
