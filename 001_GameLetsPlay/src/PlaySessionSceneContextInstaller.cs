/*
 * Base for installers that set up a scene's play session context entity.
 */
using Atomic.Entities;

namespace Game.LetsPlay
{
	public abstract class PlaySessionSceneContextInstaller : MonoEntityInstaller<IPlaySessionContext>
	{
	}
}
