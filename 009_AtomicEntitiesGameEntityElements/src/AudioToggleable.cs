/*
 * Plays an audio event here when the toggle becomes true, including on enable while it is already
 * true; false is silent.
 */
using UnityEngine;
using AudioEngine.Composite;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class AudioToggleable : Toggleable
    {
        protected override void OnToggle(bool value)
        {
            if (value)
            {
                _audio.Play(transform.position);
            }
        }

        [SerializeField] private AudioEventComposite _audio;
    }
}
