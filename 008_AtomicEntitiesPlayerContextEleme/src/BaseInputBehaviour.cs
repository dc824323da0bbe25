/*
 * Abstract component base that InputBehaviour drives: Init once with the entity, Tick each frame
 * with a PlayerIntent, and CanAim polled to pick the aim camera, while Enable and Release are
 * optional no-op hooks.
 */
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using Solbetor.Core;

namespace AtomicEntities.PlayerContext.Elements
{
    /// <summary>
    /// In PlayerContext만 특화 된 MonoBehaviour는 해당 베이스랑 인터페이스로 구현합니다.
    /// </summary>
    public abstract class BaseInputBehaviour : YuCoMonoBehaviour
    {
        public abstract void       Init(IGameEntity gameEntity);
        public abstract bool       CanAim();
        public abstract void       Tick(float deltaTime, IGameEntity gameEntity, PlayerIntent playerIntent);
        public virtual  void       Enable(IGameEntity gameEntity) {}
        public virtual  void       Release(IGameEntity gameEntity) {}
    }
}
