/*
 * Plays an audio event at this object's position whenever the sibling interactable zone raises
 * OnInteracted. Awake caches the zone, and the subscription is made in OnEnable and removed in
 * OnDisable, so a disabled view plays nothing.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;
using AudioEngine.Composite;
using Solbetor.Core;

namespace AtomicEntities.GameEntity.Elements
{
    [RequireComponent(typeof(BaseInteractableZone))]
    public sealed class AudioInteractableZoneView : YuCoMonoBehaviour
    {
        private BaseInteractableZone _interactable;

        [SerializeField] private AudioEventComposite _audio;

        private void OnValidate()
        {
            // Rebuilds the audio composite whenever inspector values change.
            _audio.ForceRebuild();
        }

        private void Awake()
        {
            _interactable = GetComponent<BaseInteractableZone>();
        }

        private void OnEnable()
        {
            _interactable.OnInteracted += OnInteracted;
        }

        private void OnDisable()
        {
            _interactable.OnInteracted -= OnInteracted;
        }

        private void OnInteracted(IGameEntity interactor)
        {
            _audio.Play(transform.position);
        }
    }
}
