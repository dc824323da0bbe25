/*
 * After each completed interaction, waits a random delay and then forwards the same interactor to
 * the next target in a cycle. If that target has an interactable, it also plays an audio composite
 * at this object's position. Interactions that arrive during the wait are dropped, not queued.
 */
using System;
using AtomicEntities.GameEntity.Core;
using AudioEngine.Composite;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Solbetor.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class CycleDelayInteractableInstaller : OnInteractedBaseInstaller
    {
        [SerializeField] private SceneGameEntity[] _targets;
        [SerializeField] private int _cycleIndex;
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
                // Random.Range on floats includes both ends, so the defaults give a wait of 0.2 to
                // 0.6 seconds; destroying this object cancels the wait and skips the forward.
                await UniTask.Delay(TimeSpan.FromSeconds(UnityEngine.Random.Range(_minDelay, _maxDelay)),
                    cancellationToken: this.GetCancellationTokenOnDestroy());

                // The index is stepped with ExtIncreaseCycle against the target count before use,
                // so _targets must be non-empty.
                _cycleIndex.ExtIncreaseCycle(_targets.Length);
                var target = _targets[_cycleIndex];

                if (target.HasInteractable())
                {
                    target.GetInteractable().Interact(interactor);
                    _executeAfterInteract.Play(transform.position);
                }
            }
            finally
            {
                // Runs even on cancellation or exception, so the installer never stays stuck
                // ignoring interactions.
                _isWaiting = false;
            }
        }
    }
}
