/*
 * Chooses which registered candidate acts on a player intent. Candidates are kept sorted by
 * descending ActionPriority, and without a lock the first one that can handle the intent wins.
 * While one candidate holds the lock, only it can be chosen, and an intent that another candidate
 * could handle is stored as pending. Unlocking replays that intent through normal resolution.
 */
using System.Collections.Generic;

namespace AtomicEntities.GameEntity.Elements
{
	public sealed class PlayerIntentResolver : IPlayerIntentResolver
	{
		private readonly List<IPlayerIntentCandidate> _candidates = new();
		
		private IPlayerIntentCandidate _locked;
		private PlayerIntent? _pendingIntent;

		public void Add(IPlayerIntentCandidate candidate)
		{
			_candidates.Add(candidate);
			// Re-sorts on every add, highest priority first. List.Sort is unstable, so equal
			// priorities have no fixed order.
			_candidates.Sort((a, b) => b.ActionPriority.CompareTo(a.ActionPriority));
		}

		public void UpdateIntent(in PlayerIntent intent, float deltaTime)
		{
			var candidates = _candidates;
			for (var i = 0; i < candidates.Count; i++)
			{
				var state = candidates[i];
				state.UpdateIntent(intent, deltaTime);
			}
		}

		/// <summary>
		/// Overwrites any current lock without checking it.
		/// </summary>
		public void Lock(IPlayerIntentCandidate candidate) => _locked = candidate;

		public void Unlock(IPlayerIntentCandidate candidate)
		{
			// Only the holder of the lock can release it; calls from other candidates do nothing.
			if(_locked != candidate) return;

			_locked = null;
			TryExecutePending();
		}
		
		//If another state can handle the intent while a locked state is active, the resolver keeps the last intent as pending. After the locked state unlocks, the pending intent is executed.
		
		public bool TryResolve(in PlayerIntent intent, out IPlayerIntentCandidate candidate, float deltaTime)
		{
			if (_locked != null)
			{
				var candidates = _candidates;
				for (var i = 0; i < candidates.Count; i++)
				{
					var state = candidates[i];
					if(state == _locked) continue;
					if(!state.CanActionHandle(intent, deltaTime)) continue;

					// Pending is recorded even when the locked candidate also handles this intent,
					// and a later intent replaces an earlier one.
					_pendingIntent = intent;
					break;
				}
				
				if(_locked.CanActionHandle(intent, deltaTime))
				{
					candidate = _locked;
					return true;
				}
				
				candidate = null;
				return false;
			}
			
			var allStates = _candidates;
			for (var i = 0; i < allStates.Count; i++)
			{
				candidate = allStates[i];
				if(!candidate.CanActionHandle(intent, deltaTime)) continue;
				return true;
			}
			
			candidate = null;
			return false;
		}

		private bool TryGetPendingIntent(out PlayerIntent intent)
		{
			var hasPending = _pendingIntent.HasValue;
			intent = hasPending ? _pendingIntent!.Value : default;

			_pendingIntent = null;
			
			return hasPending;
		}

		private void TryExecutePending()
		{
			if (!TryGetPendingIntent(out var intent)) return;
			// With the lock gone, this picks the highest-priority handler, which need not be the
			// candidate that caused the pending entry, and it passes a deltaTime of zero.
			if (!TryResolve(in intent, out var candidate, 0f)) return;

			candidate.ActionExecute(in intent, 0f);
		}
	}
}
