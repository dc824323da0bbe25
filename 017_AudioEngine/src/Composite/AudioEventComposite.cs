using System;
using System.Collections.Generic;
using UnityEngine;

namespace AudioEngine.Composite
{
    /// <summary>
    /// A sound event made of several clip variants: each play picks one at random, never the same
    /// twice in a row when there is a choice.
    /// </summary>
    [Serializable]
    public class AudioEventComposite
    {
        [SerializeField] private AudioClip[] _clips = Array.Empty<AudioClip>();
        [SerializeField, Range(0f, 1f)] private float _volume = 1f;

        private List<AudioClip> _variants;
        private int _last = -1;

        /// <summary>
        /// Drops the variants built from the clips, so the next play builds them from what is set now.
        /// </summary>
        public void ForceRebuild()
        {
            _variants = null;
            _last = -1;
        }

        public void Play(Vector3 position)
        {
            if (_variants == null)
            {
                _variants = new List<AudioClip>();
                foreach (var clip in _clips)
                    if (clip) _variants.Add(clip);
            }
            if (_variants.Count == 0) return;

            var index = UnityEngine.Random.Range(0, _variants.Count);
            if (index == _last && _variants.Count > 1)
                index = (index + 1) % _variants.Count;
            _last = index;
            AudioSource.PlayClipAtPoint(_variants[index], position, _volume);
        }
    }
}
