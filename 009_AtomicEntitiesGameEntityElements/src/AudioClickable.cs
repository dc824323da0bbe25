/*
 * A Clickable that plays the assigned audio event at this object's position on every Click.
 */
using UnityEngine;
using AudioEngine.Composite;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class AudioClickable : Clickable
    {
        public override void Click()
        {
            _audio.Play(transform.position);
        }

        [SerializeField] private AudioEventComposite _audio;
    }
}
