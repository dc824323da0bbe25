/*
 * Reacts to the game flow entering its Boot state. Once enabled, it publishes the game-initialized
 * event and starts a two-second scene fade-out, and the fade's completion callback moves the flow
 * on to BootCompleted.
 */
#region

using AtomicEntities.GameContext.Core;
using Atomic.Entities;
using Solbetor.Core;
using Solbetor.GameFlow;

#endregion

namespace AtomicEntities.GameContext.Elements
{
    public sealed class BootBehaviour : IGameContextBehaviour, IGameContextEnable, IGameContextDisable
    {
        private readonly YuGfGameFlow _gameFlow;


        #region Constructors

        public BootBehaviour(YuGfGameFlow gameFlow)
        {
            this._gameFlow = gameFlow;
        }

        #endregion

        #region IEntityEnable Overrides

        /// <summary>
        /// Subscribes only while the context is enabled, and Disable removes the same handler.
        /// Calling Enable twice without a Disable in between would add the handler twice and run it
        /// twice per change.
        /// </summary>
        public void Enable(IGameContext entity)
        {
            this._gameFlow.OnGameFlow += OnGameFlow;
        }

        public void Disable(IGameContext entity)
        {
            this._gameFlow.OnGameFlow -= OnGameFlow;
        }

        #endregion

        #region Private Methods

        private void OnGameFlow(YuGfGameFlowState oldState, YuGfGameFlowState newState)
        {
            if (newState == YuGfGameFlowState.Boot)
            {
                YuCoGameInitializedEventBus.Publish();
                // The state change is written inside the fade callback, so BootCompleted follows
                // the end of the fade rather than the publish.
                YuCoSingletonBase<YuGfSceneManager>.Instance.Fadeout(2f, () =>
                {
                    YuCoSingletonBase<YuGfGameFlow>.Instance.GameFlow = YuGfGameFlowState.BootCompleted;
                });
            }
        }

        #endregion
    }
}
