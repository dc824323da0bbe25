/*
 * After each completed interaction, waits a random delay and then forwards the same interactor to
 * one target picked with ExtRandom. If that target has an interactable, it also plays an audio
 * composite at this object's position. Interactions during the wait are dropped, not queued.
 */
using System;
using AtomicEntities.GameEntity.Core;
using AudioEngine.Composite;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Solbetor.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class RandomDelayInteractableInstaller : OnInteractedBaseInstaller
    {
        [SerializeField] private SceneGameEntity[] _targets;
        [SerializeField] private float _minDelay = 0.2f;
        [SerializeField] private float _maxDelay = 0.6f;
        [SerializeField] private AudioEventComposite _executeAfterInteract;

        private bool _isWaiting;

        protected override void OnValidate()
        {
            base.OnValidate();
            _executeAfterInteract.ForceRebuild();
        }

        protected override void OnInteracted(IGameEntity interactor)
        {
            if (_isWaiting) return;
            _isWaiting = true;
            ExecuteDelayed(interactor).Forget();
        }

        private async UniTaskVoid ExecuteDelayed(IGameEntity interactor)
        {
            try
            {
                // Random.Range on floats includes both ends, so the defaults wait 0.2 to 0.6
                // seconds; destroying this object cancels the wait.
                await UniTask.Delay(TimeSpan.FromSeconds(UnityEngine.Random.Range(_minDelay, _maxDelay)),
                    cancellationToken: this.GetCancellationTokenOnDestroy());

                // Indexing requires a non-empty _targets.
                var target = _targets[_targets.Length.ExtRandom()];

                if (target.HasInteractable())
                {
                    target.GetInteractable().Interact(interactor);
                    _executeAfterInteract.Play(transform.position);
                }
            }
            finally
            {
                // Runs even on cancellation, so interactions are accepted again.
                _isWaiting = false;
            }
        }
    }
}
