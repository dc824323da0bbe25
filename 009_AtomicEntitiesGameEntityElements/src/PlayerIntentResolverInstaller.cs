/*
 * Registers a resolver owned by this installer and a command that, for each intent and frame time,
 * first feeds the intent to every candidate and then executes the single candidate the resolver
 * picks.
 */
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
	public sealed class PlayerIntentResolverInstaller : SceneGameEntityInstaller
	{
		private readonly PlayerIntentResolver _actionResolver = new();
		
		public override void Install(IGameEntity entity)
		{
			entity.AddPlayerIntentResolver(_actionResolver);
			entity.AddPlayerIntentCommand(new Command<PlayerIntent, float>().AddAction((intent, deltaTime) =>
			{
				_actionResolver.UpdateIntent(intent, deltaTime);
				if (_actionResolver.TryResolve(intent, out var candidate, deltaTime))
				{
					candidate.ActionExecute(intent, deltaTime);
				}
			}));
		}
	}
}
