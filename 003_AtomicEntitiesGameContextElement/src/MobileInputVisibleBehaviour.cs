/*
 * Shows or hides the global input controller with the gameplay state: it is hidden when paused and
 * shown while playing. It is also hidden from construction until the first such change, and the
 * handler listens to OnGamePlay between Enable and Disable.
 */
#region

using AtomicEntities.GameContext.Core;
using Atomic.Entities;
using Solbetor.ExtInput;
using Solbetor.GameFlow;

#endregion

namespace AtomicEntities.GameContext.Elements
{
    public sealed class MobileInputVisibleBehaviour : IGameContextBehaviour, IGameContextEnable, IGameContextDisable
    {
        private readonly YuGfGameFlow _gameFlow;
        private readonly YuInInputGlobal _inputGlobal;
        

        #region Constructors

        public MobileInputVisibleBehaviour(YuGfGameFlow gameFlow, YuInInputGlobal inputGlobal)
        {
            this._gameFlow = gameFlow;
            this._inputGlobal = inputGlobal;
            
            // Hidden up front so the controller does not appear before gameplay reaches Playing.
            this._inputGlobal.HideController();
        }

        #endregion

        #region IEntityEnable Overrides

        public void Enable(IGameContext entity)
        {
            this._gameFlow.OnGamePlay += OnGamePlay;
        }

        public void Disable(IGameContext entity)
        {
            this._gameFlow.OnGamePlay -= OnGamePlay;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Unlike the cursor behaviour, Playing always shows the controller with no device check;
        /// other states leave it unchanged.
        /// </summary>
        private void OnGamePlay(YuGfGamePlayState oldState, YuGfGamePlayState newState)
        {
            if (newState == YuGfGamePlayState.Paused)
            {
                this._inputGlobal.HideController();
            }

            else if (newState == YuGfGamePlayState.Playing)
            {
                this._inputGlobal.ShowController();
            }
        }

        #endregion
    }
}
