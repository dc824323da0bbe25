/*
 * Hides the cursor at construction and then switches its visibility with the gameplay state. The
 * cursor is shown when paused, and while playing it is shown only if the input helper reports a
 * touchable mobile device. The handler listens to the game flow's OnGamePlay event between Enable
 * and Disable.
 */
#region

using AtomicEntities.GameContext.Core;
using Atomic.Entities;
using Solbetor.Core;
using Solbetor.ExtInput;
using Solbetor.GameFlow;

#endregion

namespace AtomicEntities.GameContext.Elements
{
    public sealed class CursorVisibleBehaviour : IGameContextBehaviour, IGameContextEnable, IGameContextDisable
    {
        private readonly YuGfGameFlow _gameFlow;
        private readonly YuCoCursor _cursor;

        #region Constructors

        public CursorVisibleBehaviour(YuGfGameFlow gameFlow, YuCoCursor cursor)
        {
            this._gameFlow = gameFlow;
            this._cursor = cursor;
            
            // Hidden here, so the cursor stays hidden until the first Paused or Playing change
            // arrives after Enable.
            this._cursor.Visible = false;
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
        /// Only Paused and Playing are handled; any other new state leaves the cursor's visibility
        /// as it was.
        /// </summary>
        private void OnGamePlay(YuGfGamePlayState oldState, YuGfGamePlayState newState)
        {
            if (newState == YuGfGamePlayState.Paused)
            {
                this._cursor.Visible = true;
            }

            else if (newState == YuGfGamePlayState.Playing)
            {
                this._cursor.Visible = YuInInputHelper.IsMobileTouchable();
            }
        }

        #endregion
    }
}
