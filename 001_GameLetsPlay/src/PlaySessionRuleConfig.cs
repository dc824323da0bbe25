/*
 * Base asset for session rules; each subclass builds a new runtime rule in CreateRuntime.
 */
using Solbetor.Core;

namespace Game.LetsPlay
{
	public abstract class PlaySessionRuleConfig : YuCoScriptableObject
	{
		public abstract IPlaySessionRule CreateRuntime();
	}
}
