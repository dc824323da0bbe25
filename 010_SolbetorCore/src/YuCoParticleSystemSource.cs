using System;
using UnityEngine;

namespace Solbetor.Core
{
    /// <summary>
    /// A particle system set in the inspector: one in the scene played in place, or a prefab
    /// spawned for a while.
    /// </summary>
    [Serializable]
    public class YuCoParticleSystemSource
    {
        [SerializeField] private YuCoParticle _particle = new YuCoParticle();

        public YuCoParticle Particle => _particle;

        public void ResetAndPlay()
        {
            if (!_particle.source) return;
            _particle.source.Clear();
            _particle.source.Play();
        }
    }

    [Serializable]
    public class YuCoParticle
    {
        public ParticleSystem source;
        public float destroyTimer = 2f;

        /// <summary>The source belongs to no scene.</summary>
        public bool IsPrefabAsset => source && !source.gameObject.scene.isLoaded;
    }
}
