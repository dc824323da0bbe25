using System.Collections.Generic;
using UnityEngine;

namespace AudioEngine
{
    /// <summary>
    /// The game's sound events from the loaded banks; a later bank's event replaces an earlier one of
    /// the same name.
    /// </summary>
    public sealed class AudioSystem : MonoBehaviour
    {
        private readonly Dictionary<string, AudioBank.AudioEvent> _events = new Dictionary<string, AudioBank.AudioEvent>();

        public void Initialize()
        {
            _events.Clear();
        }

        public void LoadBanks(AudioBank[] banks)
        {
            foreach (var bank in banks)
                foreach (var e in bank.Events)
                    _events[e.name] = e;
        }

        /// <summary>Sets the source up to play the named event; false when no bank has it.</summary>
        internal bool Setup(AudioSource source, string key)
        {
            if (!_events.TryGetValue(key, out var e))
            {
                Debug.LogWarning($"[{nameof(AudioSystem)}] no audio event '{key}'");
                return false;
            }
            source.clip = e.clip;
            source.volume = e.volume;
            source.loop = e.loop;
            return true;
        }
    }
}
