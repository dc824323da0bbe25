using Solbetor.Core;
using UnityEngine;

namespace AudioEngine
{
    /// <summary>
    /// Plays one sound event at a time (the handle) on its object's source, from the audio system
    /// registered in the default service locator.
    /// </summary>
    public sealed class AudioEventPlayer : MonoBehaviour
    {
        [SerializeField] private string _key;
        private AudioSource _source;

        public void PlayHandleByKey(string key)
        {
            _key = key;
            PlayHandle();
        }

        /// <summary>Plays the handle's event from its start, stopping what played before.</summary>
        public void PlayHandle()
        {
            if (!_source) _source = gameObject.AddComponent<AudioSource>();
            _source.Stop();
            if (YuCoServiceLocator.Default.Get<AudioSystem>().Setup(_source, _key)) _source.Play();
        }

        public void StopHandle()
        {
            if (_source) _source.Stop();
        }
    }
}
