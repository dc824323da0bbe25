/*
 * Installs the PlayerControllable flag and PlayerBehaviour, but only on an entity that already has
 * Control.
 */
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
	public sealed class PlayerInstaller : SceneGameEntityInstaller
	{
		public override void Install(IGameEntity entity)
		{
			if (!entity.HasControl())
			{
				Debug.LogError("Control is not installed on the entity.");
				return;
			}
			
			// The flag starts false, and PlayerBehaviour.Init later sets it from the control
			// state.
			entity.AddPlayerControllable(new ReactiveVariable<bool>());
			entity.AddBehaviour(new PlayerBehaviour());
		}
	}
}
