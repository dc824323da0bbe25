// Stand-in for UnityEngine's AudioClip and AudioSource: nothing is heard; each sound played is logged.
namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop is called, even past the clip's length; Unity clears
            // it when a non-looping clip finishes.
            isPlaying = clip;
            if (clip) Log(clip, transform.position, volume);
        }

        public void Stop() => isPlaying = false;
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) => Log(clip, position, volume);

        private static void Log(AudioClip clip, Vector3 position, float volume) =>
            Debug.Log($"Audio: {(clip ? clip.name : "none")} at {position.ToString("0.#")} volume {volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)}");
    }
}
