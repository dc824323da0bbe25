/*
 * Turns interactions on the player's entity into mount requests. Init caches the entity's
 * interact-selected element and the context's mountable command, and must run before Enable, which
 * subscribes OnInteract; Disable unsubscribes. Each interaction from an entity that has a
 * mountable invokes the command, whose handler and condition MountableProcessBehaviour registers.
 */
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using AtomicEntities.PlayerContext.Core;

namespace AtomicEntities.PlayerContext.Elements
{
    /// <summary>
    /// 로컬 플레이어에게 탈 것 플러그인과의 연결을 맺어주는 어댑터
    /// </summary>
    public sealed class MountableInputBehaviour : IPlayerContextBehaviour,
                                                  IPlayerContextInit,
                                                  IPlayerContextEnable,
                                                  IPlayerContextDisable
    {
        private IGameEntity                      _gameEntity;
        private IInteractSelected                _interactSelected;
        private ICommand<IMountable>             _mountableCommand;
        
        //──────────────────────────────────────────────

        public void Init(IPlayerContext context)
        {
            _gameEntity       = context.GetGameEntity();
            _interactSelected = _gameEntity.GetInteractSelected();
            _mountableCommand = context.GetMountableCommand();
        }
        
        public void Enable(IPlayerContext context)
        {
            _interactSelected.OnInteracted += OnInteract;
        }

        public void Disable(IPlayerContext context)
        {
            _interactSelected.OnInteracted -= OnInteract;
        }

        //──────────────────────────────────────────────

        private void OnInteract(IGameEntity interactor)
        {
            // The command receives the interactor's mountable, not the interactor itself; entities
            // without one produce no request.
            if (!interactor.HasMountable())
            {
                return;
            }
            
            _mountableCommand.Invoke(interactor.GetMountable());
        }
    }
}
