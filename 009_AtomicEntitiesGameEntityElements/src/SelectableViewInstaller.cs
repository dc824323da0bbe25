/*
 * Forwards the SelectableSelected flag to Unity events assigned in the inspector while the entity
 * is enabled.
 */
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using UnityEngine;
using UnityEngine.Events;

namespace AtomicEntities.GameEntity.Elements
{
	public class SelectableViewInstaller : SceneGameEntityInstaller
	{
		private const string UnityEventsGroup = "Unity Events";

		[SerializeField] private UnityEvent<bool> _onChange;
		[SerializeField] private UnityEvent _onSelect;
		[SerializeField] private UnityEvent _onUnSelect;

		public override void Install(IGameEntity entity)
		{
			entity.WhenEnable(() =>
			{
				entity.GetSelectableSelected().Subscribe(OnSelectableSelected);
				// Replays the current value at once, so the events fire on each enable even when
				// the flag has not changed.
				OnSelectableSelected(entity.GetSelectableSelected().Value);
			});

			entity.WhenDisable(() =>
			{
				entity.GetSelectableSelected().Unsubscribe(OnSelectableSelected);
			});
		}

		/// <summary>
		/// Every change fires _onChange first and then exactly one of _onSelect or _onUnSelect;
		/// subclasses may override this.
		/// </summary>
		protected virtual void OnSelectableSelected(bool selected)
		{
			_onChange?.Invoke(selected);

			if (selected)
			{
				_onSelect?.Invoke();
			}
			else
			{
				_onUnSelect?.Invoke();
			}
		}
	}
}
