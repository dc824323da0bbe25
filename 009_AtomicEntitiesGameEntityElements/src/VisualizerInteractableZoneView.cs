using AtomicEntities.GameEntity.Core;
using UnityEngine;
using Solbetor.Core;

namespace AtomicEntities.GameEntity.Elements
{
    /// <summary>
    /// Shows the visual only while the zone is idle, and plays an optional effect on each
    /// interaction.
    /// </summary>
    public sealed class VisualizerInteractableZoneView : YuCoMonoBehaviour
    {
        [SerializeField] private BaseInteractableZone _interactable;

        [SerializeField] private GameObject _visual;
        [SerializeField] private ParticleSystem _vfx;

        private void OnEnable()
        {
            _interactable.OnInteracted += OnInteracted;
            _visual.SetActive(_interactable.IsIdle);
        }

        /// <summary>
        /// Hides the visual while a cooldown runs and shows it again when the cooldown ends.
        /// </summary>
        private void Update() => _visual.SetActive(_interactable.IsIdle);

        private void OnDisable()
        {
            _interactable.OnInteracted -= OnInteracted;
        }

        private void OnInteracted(IGameEntity interactor)
        {
            // For cooldown zones IsIdle is still true at this point, because the timer is set
            // after listeners run; Update hides the visual on the next frame.
            _visual.SetActive(_interactable.IsIdle);
            if (_vfx)
                _vfx.Play();
        }
    }
}
