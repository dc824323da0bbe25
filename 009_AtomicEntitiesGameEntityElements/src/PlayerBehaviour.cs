/*
 * Mirrors player control into the PlayerControllable flag and into the entity's selection
 * condition. Init caches Control, Select and the flag, subscribes to control events and seeds the
 * flag. After that, acquire and release events from the Player source set the flag and add or
 * remove the allow callback on Select's condition. Dispose unsubscribes.
 */
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
	public sealed class PlayerBehaviour : IGameEntityInit, IGameEntityDispose
	{
		private IControl _control;
		private IReactiveVariable<bool> _controllable;
		
		private ISelect _select;

		private bool SelectableConditionDisallow() => false;
		private bool SelectConditionAllow() => true;

		public void Init(IGameEntity entity)
		{
			_control = entity.GetControl();
			_select = entity.GetSelect();

			_controllable = entity.GetPlayerControllable();

			_control.OnAcquiredControl += OnAcquiredControl;
			_control.OnReleasedControl += OnReleasedControl;

			// Seeds the flag from the current state, because no event fires for control that was
			// already held before Init.
			_controllable.Value = _control.IsControlledBy(ControlSource.Player);
		}

		public void Dispose(IGameEntity entity)
		{
			_control.OnAcquiredControl -= OnAcquiredControl;
			_control.OnReleasedControl -= OnReleasedControl;
		}

		private void OnAcquiredControl(ControlSource source)
		{
			if(source != ControlSource.Player) return;
			_select.Condition.Add(SelectConditionAllow);
			_controllable.Value = true;
		}

		private void OnReleasedControl(ControlSource source)
		{
			if(source != ControlSource.Player) return;
			_select.Condition.Remove(SelectConditionAllow);
			_controllable.Value = false;
		}
	}
}
