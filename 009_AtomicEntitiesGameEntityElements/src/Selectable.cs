/*
 * Tracks which selector entities currently select this entity and mirrors whether any do into the
 * shared SelectableSelected flag. Select and Unselect count selectors in a set and write the flag
 * only on the first add and on the last removal. LateTick drops null selectors and reconciles the
 * flag with the condition. Init must run first, because it fetches the flag that
 * SelectableInstaller adds.
 */
using System;
using System.Collections.Generic;
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
	[Serializable]
	public sealed class Selectable : ISelectable, IGameEntityInit, IGameEntityLateTick
	{
		private IReactiveVariable<bool> _selected;
		
		public IExpression<bool> Condition { get; private set; } = new AndExpression();
		
		private readonly HashSet<IGameEntity> _selectors = new();
		
		[SerializeField] private Collider _triggerCollider;

		[SerializeField] private bool _canSelectable = true;
		private bool ConditionMet() => _canSelectable;
		
		public bool Selected => _selectors.Count > 0;
		
		public void Init(IGameEntity entity)
		{
			_selected = entity.GetSelectableSelected();
			
			Condition.Add(ConditionMet);
		}
		
		private void ClearSelection()
		{
			_selectors.Clear();
			ApplySelection(false);
		}

		private void OnDeath() => ClearSelection();
		
		public bool TriggerEnabled
		{
			// Without a trigger collider, the getter reports true and the setter does nothing.
			get => _triggerCollider ? _triggerCollider.gameObject.activeSelf : true;
			set { if (_triggerCollider) _triggerCollider.gameObject.SetActive(value); }
		}
		
		public void Select(IGameEntity selector)
		{
			// A failing condition refuses new selectors, but Unselect below still accepts
			// removals.
			if (!Condition.Invoke()) return;
			if (selector == null) return;
			// A repeated Select from the same selector is ignored, so one Unselect releases it.
			if (!_selectors.Add(selector)) return;
			
			if (_selectors.Count == 1)
			{
				ApplySelection(true);
			}
		}

		public void Unselect(IGameEntity selector)
		{
			if (selector == null) return;
			if (!_selectors.Remove(selector)) return;
			
			if (_selectors.Count == 0)
			{
				ApplySelection(false);
			}
		}
		
		public void LateTick(IGameEntity entity, float deltaTime)
		{
			CleanupSelectors();
		}
		
		private void CleanupSelectors()
		{
			var wasSelected = Selected;

			_selectors.RemoveWhere(selector => selector == null);

			// Forces the flag false while the condition fails, even though selectors stay in the
			// set; once it holds again, the selectors that stayed set it back.
			if(wasSelected && !Selected || !Condition.Invoke()) ApplySelection(false);
			else if (Selected && !_selected.Value) ApplySelection(true);
		}

		private void ApplySelection(bool selected) => _selected.Value = selected;
	}
}
