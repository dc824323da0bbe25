using System;
using UnityEngine;

namespace AudioEngine
{
    /// <summary>
    /// A set of sound events by name, loaded into the audio system.
    /// </summary>
    [CreateAssetMenu]
    public sealed class AudioBank : ScriptableObject
    {
        [Serializable]
        public sealed class AudioEvent
        {
            public string name;
            public AudioClip clip;
            [Range(0f, 1f)] public float volume = 1f;
            public bool loop;
        }

        [SerializeField] private AudioEvent[] _events = Array.Empty<AudioEvent>();

        internal AudioEvent[] Events => _events;
    }
}
