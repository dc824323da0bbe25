// Stand-in for UnityEngine.ParticleSystem: play state only (playing on wake if set); playing is logged, as nothing is drawn.
namespace UnityEngine
{
    public partial class ParticleSystem : Behaviour
    {
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log($"Particles: {name} play");
        }

        private void OnEnable()
        {
            if (playOnAwake) Play();
        }

        public void Stop() => isPlaying = false;

        public void Clear() => particleCount = 0;
    }
}
