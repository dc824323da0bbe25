using System.Collections.Generic;
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;
using Solbetor.Core;
using UnityEngine;

namespace Game.LetsPlay
{
	/// <summary>
	/// Fills the session context: an empty player set, the session state, the complete condition,
	/// the driver of the configured rule, and views that log what a HUD would show.
	/// </summary>
	public sealed class PlaySessionInstaller : PlaySessionSceneContextInstaller
	{
		[SerializeField] private PlaySessionRuleConfig _ruleConfig;
		private string _timer;

		public override void Install(IPlaySessionContext entity)
		{
			entity.AddPlayersInSession(new HashSet<IGameEntity>());
			entity.AddPlaySessionCompleteCondition(new AndExpression());
			var state = new ReactiveVariable<PlaySessionState>();
			state.Subscribe(value => Debug.Log($"[PlaySession] State {value}"));
			entity.AddPlaySessionState(state);
			entity.AddPlaySessionUpdateScoreViewAction((collected, total) => Debug.Log($"[PlaySession] Score {collected}/{total}"));
			entity.AddPlaySessionUpdateTitleTaskViewAction((title, task) => Debug.Log($"[PlaySession] Title '{title}' task '{task}'"));
			entity.AddPlaySessionUpdateTimerViewAction(UpdateTimer);
			entity.AddPlaySessionCompleteViewAction(result => LogResult("Complete", result));
			entity.AddPlaySessionCancelViewAction(result => LogResult("Cancel", result));
			entity.AddBehaviour(new PlaySessionBehaviour(_ruleConfig));
		}

		private void UpdateTimer(string time)
		{
			// The text changes once a second; the view shows each change.
			if (time == _timer)
				return;

			_timer = time;
			Debug.Log($"[PlaySession] Timer {time}");
		}

		private static void LogResult(string title, FloorIsLavaResult result)
		{
			Debug.Log($"[PlaySession] {title}: collected {result.CollectItems}/{result.CollectItemsTotal}, lava hits {result.LavaHits}, time {result.Time.ExtFormatTimeElapsed()}");
		}
	}
}
