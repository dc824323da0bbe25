/*
 * Prepares an entity to be selected. It uses this component's own transform when none is
 * registered, since Select skips entities without one, and it adds the flag that Selectable reads.
 */
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
	public sealed class SelectableInstaller : SceneGameEntityInstaller
	{
		[SerializeField] private Selectable _selectable;

		public override void Install(IGameEntity entity)
		{
			if (!entity.HasTransform())
			{
				entity.AddTransform(transform);
			}
			
			entity.AddSelectableSelected(new ReactiveVariable<bool>());

			entity.AddSelectable(_selectable);
			entity.AddBehaviour(_selectable);
		}
	}
}
