/*
 * Scene entity used as the play session context; it declares no members of its own.
 */
using Atomic.Entities;

namespace Game.LetsPlay
{
	public class PlaySessionSceneContext : MonoEntity, IPlaySessionContext
	{
	}
}
