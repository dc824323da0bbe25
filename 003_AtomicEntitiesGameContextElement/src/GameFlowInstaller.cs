/*
 * Wires the game-flow behaviours into the context. It fetches the game flow, cursor and global
 * input singletons and adds a boot, a cursor-visibility and a mobile-input behaviour built from
 * them.
 */
#region

using AtomicEntities.GameContext.Core;
using Solbetor.Core;
using Solbetor.ExtInput;
using Solbetor.GameFlow;

#endregion

namespace AtomicEntities.GameContext.Elements
{
    /// <summary>
    /// GameFlow 인스톨러
    /// </summary>
    public sealed class GameFlowInstaller : SceneGameContextInstaller
    {
        #region SceneGameContextInstaller Overrides

        public override void Install(IGameContext context)
        {
            var gameFlow = YuCoSingletonBase<YuGfGameFlow>.Instance;
            var cursor = YuCoSingletonBase<YuCoCursor>.Instance;
            var inputGlobal = YuCoSingletonBase<YuInInputGlobal>.Instance;

            // Constructing the cursor and mobile-input behaviours hides the cursor and the
            // controller during install, before either behaviour is enabled.
            context.AddBehaviour(new BootBehaviour(gameFlow));
            context.AddBehaviour(new CursorVisibleBehaviour(gameFlow, cursor));
            context.AddBehaviour(new MobileInputVisibleBehaviour(gameFlow, inputGlobal));
        }

        #endregion
    }
}
