using Atomic.Elements;
using AtomicEntities.GameEntity.Elements;
using AtomicEntities.PlayerContext.Core;

namespace AtomicEntities.PlayerContext.Elements
{
    /// <summary>
    /// 로컬 플레이어에게 탈 것 플러그인과의 연결을 맺어주는 어댑터
    /// </summary>
    public sealed class MountableProcessBehaviour : IPlayerContextBehaviour,
                                                    IPlayerContextInit,
                                                    IPlayerContextEnable,
                                                    IPlayerContextDisable
    {
        private IMountable _mountable;
        private IMountableProcessSelected _mountableProcessSelected;
        private ICommand<IMountableProcess> _mountableProcessCommand;
        
        //──────────────────────────────────────────────

        public void Init(IPlayerContext context)
        {
            // The context must already hold a mountable by Init, or GetSelectProcess fails.
            _mountable = context.GetMountable();
            _mountableProcessSelected = _mountable.GetSelectProcess();
            _mountableProcessCommand = context.GetMountableProcessCommand();
        }
        
        public void Enable(IPlayerContext context)
        {
            // Subscribing in Enable and unsubscribing in Disable keeps one handler per enabled
            // period.
            _mountableProcessSelected.OnProcessCompleted += OnProcessCompleted;
        }

        public void Disable(IPlayerContext context)
        {
            _mountableProcessSelected.OnProcessCompleted -= OnProcessCompleted;
        }

        //──────────────────────────────────────────────

        private void OnProcessCompleted(IMountableProcess selectProcess)
        {
            // The completed process is passed on unchanged. Handling it is left to the command
            // registered in the context.
            _mountableProcessCommand.Invoke(selectProcess);
        }
    }
}
