/*
 * Spawns a pooled particle prefab at this object's position and rotation each time the sibling
 * zone raises OnInteracted. Awake caches the pool singleton and the zone, and the subscription
 * lasts from OnEnable to OnDisable.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;
using Solbetor.Core;
using Solbetor.GameFlow;

namespace AtomicEntities.GameEntity.Elements
{
    [RequireComponent(typeof(BaseInteractableZone))]
    public sealed class ParticleInteractableZoneView : YuCoMonoBehaviour
    {
        private BaseInteractableZone _interactable;

        [SerializeField] private YuCoParticleSystemSource _particle;
        private YuGfPrefabPool _prefabPool;

        private void Awake()
        {
            _prefabPool = YuCoSingletonBase<YuGfPrefabPool>.Instance;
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
            // A scene-object source is rejected with an error log, and nothing spawns.
            if (!_particle.Particle.IsPrefabAsset)
            {
                Debug.LogError("Particle source must be a prefab asset, not a scene object.");
                return;
            }

            // The particle's destroy timer is passed to the pool as the delay before the instance
            // is returned.
            _prefabPool.PrefabRentAndReturnDelay(
                _particle.Particle.source,
                transform.position,
                transform.rotation,
                _particle.Particle.destroyTimer);
        }
    }
}
