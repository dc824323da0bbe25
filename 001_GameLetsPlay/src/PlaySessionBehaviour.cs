using Atomic.Entities;

namespace Game.LetsPlay
{
	/// <summary>
	/// Runs a rule from its config: a new rule starts once a player is in the session, plays each
	/// frame and completes when the complete condition holds; setting the state to Canceled or
	/// disposing the session cancels it. A finished session empties its players, so the next one
	/// starts when a player joins again.
	/// </summary>
	public sealed class PlaySessionBehaviour : IEntityTick<IEntity>, IEntityDispose<IEntity>
	{
		private readonly PlaySessionRuleConfig _config;
		private IPlaySessionRule _rule;

		public PlaySessionBehaviour(PlaySessionRuleConfig config)
		{
			_config = config;
		}

		public void Tick(IEntity entity, float deltaTime)
		{
			var context = (IPlaySessionContext)entity;
			var state = context.GetPlaySessionState();
			if (_rule == null)
			{
				if (context.GetPlayersInSession().Count == 0)
					return;

				state.Value = PlaySessionState.Starting;
				_rule = _config.CreateRuntime();
				_rule.Starting(context, deltaTime);
				state.Value = PlaySessionState.Playing;
				return;
			}

			if (state.Value == PlaySessionState.Canceled)
			{
				Cancel(context, deltaTime);
				return;
			}

			// The rule reports a respawn through the state; play goes on.
			state.Value = PlaySessionState.Playing;
			_rule.Playing(context, deltaTime);
			if (context.GetPlaySessionCompleteCondition().Invoke())
			{
				_rule.Completed(context, deltaTime);
				End(context, PlaySessionState.Completed);
			}
		}

		public void Dispose(IEntity entity)
		{
			if (_rule != null)
				Cancel((IPlaySessionContext)entity, 0f);
		}

		private void Cancel(IPlaySessionContext context, float deltaTime)
		{
			_rule.Canceled(context, deltaTime);
			End(context, PlaySessionState.Canceled);
		}

		private void End(IPlaySessionContext context, PlaySessionState state)
		{
			_rule = null;
			context.GetPlayersInSession().Clear();
			context.GetPlaySessionState().Value = state;
		}
	}
}
