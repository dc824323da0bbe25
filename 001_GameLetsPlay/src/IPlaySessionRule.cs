/*
 * Contract for a session rule driven per phase; each callback receives the session context and the
 * frame delta, and Dispose undoes the rule's setup.
 */
using System;

namespace Game.LetsPlay
{
	public interface IPlaySessionRule : IDisposable
	{
		void Starting(IPlaySessionContext entity, float deltaTime);
		void Playing(IPlaySessionContext entity, float deltaTime);
		void Completed(IPlaySessionContext entity, float deltaTime);
		void Canceled(IPlaySessionContext entity, float deltaTime);
	}
}
