/*
 * Picks one entity in front of its owner and notifies it through Selectable. While the condition
 * holds, Tick rescans every updateInterval seconds. A physics sphere query gathers entities whose
 * collider lies inside a trapezoid on the horizontal plane. FindBest scores them, and
 * UpdateSelection moves the Select and Unselect calls from the old pick to the new one. When the
 * condition fails, the pick is dropped. Init must run before Tick, because it builds the collider
 * buffer and the cached tangent.
 */
using System;
using System.Collections.Generic;
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
	[Serializable]
	public sealed class Select : ISelect, IGameEntityInit, IGameEntityDispose, IGameEntityTick, IGameEntityGizmos
	{
		/// <summary>
		/// Callbacks added here, by this class and by PlayerBehaviour, gate the scanning in Tick.
		/// </summary>
		public IExpression<bool> Condition { get; } = new AndExpression();
		
		[SerializeField] private bool _canSelect = true;
			
		[Min(0)] public float radius = 5f;
		[Range(0f, 180f)] public float viewAngle = 60f;
		[Min(0)] [SerializeField] private float _selectionWidth = 0.6f;
		[Min(0.01f)] public float updateInterval = 0.2f;

		[SerializeField] private LayerMask _layerMask = ~0;
		[SerializeField] private QueryTriggerInteraction _triggerInteraction = QueryTriggerInteraction.Collide;
		/// <summary>
		/// Sets the buffer size at Init; a query that hits more colliders than this drops the extra
		/// ones.
		/// </summary>
		[Min(1)] [SerializeField] private int _maxColliders = 32;

		[SerializeField] private bool _isDebugging;
		[SerializeField] private bool _isDebuggingUpdate;
		
		[SerializeField] private bool _gizmosEnabled;
		
		private IGameEntity _selected;

		private Collider[] _colliders;
		private readonly HashSet<IGameEntity> _candidates = new();

		private float _updateTimer;
		private float _tanHalfViewAngle;

		public IGameEntity Selected => _selected;
		public bool HasSelected => _selected != null;

		private bool ConditionMet() => _canSelect;

		public void Init(IGameEntity entity)
		{
			// Cached once, so later edits to viewAngle take effect only after another Init.
			_tanHalfViewAngle = Mathf.Tan(viewAngle * 0.5f * Mathf.Deg2Rad);
			_colliders = new Collider[_maxColliders];
			
			Condition.Add(ConditionMet);
			
			// Zero makes the first Tick scan at once.
			_updateTimer = 0f;
		}

		public void Dispose(IGameEntity entity)
		{
			ClearSelection(entity);
			
			_candidates.Clear();
			Condition.Remove(ConditionMet);
			
			_colliders = null;
		}

		public void Tick(IGameEntity entity, float deltaTime)
		{
			if (!Condition.Invoke())
			{
				ClearSelection(entity);
				return;
			}

			_updateTimer -= deltaTime;
			if (_updateTimer > 0f) return;

			_updateTimer = updateInterval;

			UpdateCandidates(entity);
			UpdateSelection(entity);
		}

		private void UpdateCandidates(IGameEntity entity)
		{
			_candidates.Clear();
			
			var entityTransform = entity.GetTransform();
			
			var origin = entityTransform.position;
			var forward = GetPlanarForward(entityTransform);
			var right = Vector3.Cross(Vector3.up, forward);

			var count = Physics.OverlapSphereNonAlloc(
				origin, 
				radius,
				_colliders, 
				_layerMask, 
				_triggerInteraction);

			for (var i = 0; i < count; i++)
			{
				var collider = _colliders[i];
				if(!collider) continue;

				// Only the collider's own GameObject is searched, and the set collapses several
				// colliders of one entity into one candidate.
				var candidate = collider.GetComponent<IGameEntity>();
				if(candidate == null) continue;
					
				if(candidate.InstanceID == entity.InstanceID) continue;
				if(!candidate.HasTransform()) continue;

				// Tests the collider's point closest to the origin, not its centre, so a large
				// object counts as soon as any part enters the area.
				var point = collider.ClosestPoint(origin);
				if(!IsInsideSelectionArea(origin, forward, right, point)) continue;
				
				_candidates.Add(candidate);
			}

			if (_isDebuggingUpdate)
			{
				Debug.Log($"[{entity.Name}] Candidates: {_candidates.Count}");
			}
		}

		private bool IsInsideSelectionArea(Vector3 origin, Vector3 forward, Vector3 right, Vector3 targetPosition)
		{
			var fromOriginPoint = targetPosition - origin;
			fromOriginPoint.y = 0f;
			
			var forwardDistance = Vector3.Dot(forward, fromOriginPoint);
			
			if(forwardDistance < 0f) return false;
			if(forwardDistance > radius) return false;

			var sideDistance = Mathf.Abs(Vector3.Dot(right, fromOriginPoint));
			
			// The area widens from the base width by tan(viewAngle/2) per unit forward. Example:
			// width 0.6 and viewAngle 60 give tan 30° ≈ 0.577, so 5 units ahead the half width is
			// 0.3 + 5 × 0.577 ≈ 3.19.
			var halfWidthAtDistance = _selectionWidth * 0.5f + forwardDistance * _tanHalfViewAngle;
			
			return sideDistance <= halfWidthAtDistance;
		}
		
		private void UpdateSelection(IGameEntity entity)
		{
			var nextSelected = FindBest(entity);
			
			if (_selected == nextSelected) return;

			// Unselect on the old pick runs before Select on the new one. A pick without
			// Selectable is still stored but receives no calls.
			if (_selected != null && _selected.HasSelectable())
			{
				if(_isDebugging) Debug.Log($"[{entity.Name}] call [{_selected.Name}] : Unselect");
				_selected.GetSelectable().Unselect(entity);
			}
			
			_selected = nextSelected;
			
			if (_selected != null && _selected.HasSelectable())
			{
				if(_isDebugging) Debug.Log($"[{entity.Name}] call [{_selected.Name}] : Select");
				_selected.GetSelectable().Select(entity);
			}
		}

		private IGameEntity FindBest(IGameEntity entity)
		{
			IGameEntity best = null;
			var bestScore = float.MinValue;

			var entityTransform = entity.GetTransform();
			
			var origin = entityTransform.position;
			var forward = GetPlanarForward(entityTransform);
			var right = Vector3.Cross(Vector3.up, forward);
			
			foreach (var candidate in _candidates)
			{
				if(candidate == null) continue;
				if(candidate.InstanceID == entity.InstanceID) continue;
				if(!candidate.HasTransform()) continue;
				// Scoring uses the transform position rather than the collider point, so a
				// candidate whose centre is behind the owner or on top of it is dropped here.
				if(!candidate.GetTransform().gameObject.activeSelf) continue;

				var to = candidate.GetTransform().position - origin;
				to.y = 0f;

				var distance = to.magnitude;
				if(distance <= 0.0001f) continue;
	
				var forwardDot = Vector3.Dot(forward, to);
				if(forwardDot < 0f) continue;

				var sideDistance = Mathf.Abs(Vector3.Dot(right, to));
				
				var distanceNormalized = Mathf.Clamp01(distance / radius);
				var sideNormalized = Mathf.Clamp01(sideDistance / Mathf.Max(0.001f, radius));

				// Centredness weighs 3, closeness weighs 2, and forward distance adds a small
				// tiebreak. Example: with radius 5 and a target 2 ahead and 1 aside, the distance
				// is about 2.236, which normalizes to 0.447, and the side normalizes to 0.2, so
				// the score is 0.553×2 + 0.8×3 + 0.02 ≈ 3.53.
				var score =
					(1f - distanceNormalized) * 2.0f +
					(1f - sideNormalized) * 3.0f +
					forwardDot * 0.01f;

				// The strict comparison keeps the first of equal scores, and HashSet order is not
				// fixed.
				if(score <= bestScore) continue;
				
				bestScore = score;
				best = candidate;
			}

			if (_isDebuggingUpdate)
			{
				Debug.Log($"[{entity.Name}] Best: {(best != null ? best.Name : "Null")}");
			}
			
			return best;
		}
		
		private void ClearSelection(IGameEntity entity)
		{
			if (_selected != null && _selected.HasSelectable())
			{
				_selected.GetSelectable().Unselect(entity);
			}

			_selected = null;
		}

		private static Vector3 GetPlanarForward(Transform transform)
		{
			var forward = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
			// Falls back to world forward when the transform faces straight up or down and the
			// projection is nearly zero.
			if(forward.sqrMagnitude <= 0.0001f) return Vector3.forward;

			return forward.normalized;
		}

		public void DrawGizmos(IGameEntity entity)
		{
			if (!_gizmosEnabled) return;

			var entityTransform = entity.GetTransform();
			
			var origin = entityTransform.position;
			var forward = GetPlanarForward(entityTransform);
			var right = Vector3.Cross(Vector3.up, forward);

			var halfWidth = _selectionWidth * 0.5f;
			// Applies the same widening as IsInsideSelectionArea at the far edge, using the
			// tangent cached by Init.
			var halfRangeWidth = halfWidth + radius * _tanHalfViewAngle;

			var originLeft = origin - right * halfWidth;
			var originRight = origin + right * halfWidth;

			var rangeCenter = origin + forward * radius;
			var rangeLeft = rangeCenter - right * halfRangeWidth;
			var rangeRight = rangeCenter + right * halfRangeWidth;

			Gizmos.color = Color.black;
			Gizmos.DrawLine(originLeft, originRight);
			Gizmos.DrawLine(originLeft, rangeLeft);
			Gizmos.DrawLine(originRight, rangeRight);
			Gizmos.DrawLine(rangeLeft, rangeRight);
		}
	}
}
