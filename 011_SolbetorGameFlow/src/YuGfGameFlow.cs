using System;
using Solbetor.Core;

namespace Solbetor.GameFlow
{
    public enum YuGfGameFlowState
    {
        None,
        Boot,
        BootCompleted
    }

    public enum YuGfGamePlayState
    {
        Menu,
        Playing,
        Paused
    }

    /// <summary>
    /// The game's flow (boot, then booted) and its play state. The flow boots when the game flow
    /// starts and play begins once the boot completes; each change is raised with the old and the new
    /// state, and a play state change is also published on the game-play event bus.
    /// </summary>
    public sealed class YuGfGameFlow : YuCoSingletonBase<YuGfGameFlow>
    {
        private YuGfGameFlowState _gameFlow;
        private YuGfGamePlayState _gamePlay;

        public event Action<YuGfGameFlowState, YuGfGameFlowState> OnGameFlow;
        public event Action<YuGfGamePlayState, YuGfGamePlayState> OnGamePlay;

        public YuGfGameFlowState GameFlow
        {
            get => _gameFlow;
            set
            {
                if (_gameFlow == value) return;
                var old = _gameFlow;
                _gameFlow = value;
                OnGameFlow?.Invoke(old, value);
                if (value == YuGfGameFlowState.BootCompleted) GamePlay = YuGfGamePlayState.Playing;
            }
        }

        public YuGfGamePlayState GamePlay
        {
            get => _gamePlay;
            set
            {
                if (_gamePlay == value) return;
                var old = _gamePlay;
                _gamePlay = value;
                OnGamePlay?.Invoke(old, value);
                YuGfGamePlayEventBus.Publish(value);
            }
        }

        private void Start()
        {
            GameFlow = YuGfGameFlowState.Boot;
        }
    }
}
