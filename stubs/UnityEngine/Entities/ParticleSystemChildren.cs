// Stand-in for UnityEngine.ParticleSystem's Play/Stop with children: the call reaches the particle systems below it too.
namespace UnityEngine
{
    public partial class ParticleSystem
    {
        public void Play(bool withChildren)
        {
            foreach (var system in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
                system.Play();
        }

        public void Stop(bool withChildren)
        {
            foreach (var system in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
                system.Stop();
        }
    }
}
