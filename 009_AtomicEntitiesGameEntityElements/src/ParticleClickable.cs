/*
 * A Clickable that restarts its particle source from the beginning on every Click.
 */
using Solbetor.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class ParticleClickable : Clickable
    {
        public override void Click()
        {
            _particle.ResetAndPlay();
        }

        [UnityEngine.SerializeField] private YuCoParticleSystemSource _particle;
    }
}
