/*
 * Runs a hold-to-interact exchange with the interactor's head holder: while active, the interactor
 * can take the item out, and while inactive it can put one back. It registers itself with the
 * interactable as its settings, supplying hold mode, hold time and repeat delay. Each interaction
 * goes to Extract or Insert based on the current state. These check the head holder and an
 * optional external veto, then switch state and show or hide the holder. Every change of the
 * reactive active flag raises matching C# events and inspector UnityEvents.
 */
using System;
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class CarryableTransfer : ICarryableTransfer
    {
        [SerializeField] private bool _isDebugging;
        [SerializeField] private ReactiveBool _isActive;
        /// <summary>
        /// When true, a successful extract leaves the transfer inactive, so the next interaction
        /// becomes an insert.
        /// </summary>
        [SerializeField] private bool _deactivateOnExtract;
        [SerializeField, Min(0)] private float _extractDuration = 0.5f;
        [SerializeField, Min(0)] private float _insertDuration = 5f;
        [SerializeField, Min(0)] private float _repeatDelay;
        [SerializeField] private UnityEvent<bool> _onActiveChanged;
        [SerializeField] private UnityEvent _onActivated;
        [SerializeField] private UnityEvent _onDeactivated;
        private IInteractable _interactable;

        public bool IsActive => _isActive.Value;
        public InteractionMode Mode => InteractionMode.Hold;
        /// <summary>
        /// Hold time depends on direction: taking out uses the extract time (default 0.5 s), and
        /// putting back uses the insert time (default 5 s).
        /// </summary>
        public float HoldDuration => IsActive ? _extractDuration : _insertDuration;
        public float RepeatDelay => _repeatDelay;
        public event Action<bool> OnActiveChanged;
        public event Action OnActivated;
        public event Action OnDeactivated;
        public event Action<IGameEntity> OnExtracted;
        public event Action<IGameEntity> OnInserted;
        /// <summary>
        /// Optional vetoes; null means allowed, and they are checked only after the head-holder
        /// test passes.
        /// </summary>
        public Func<IGameEntity, bool> CanExtract { get; set; }
        public Func<IGameEntity, bool> CanInsert { get; set; }

        public void Init(IGameEntity entity)
        {
            _interactable = entity.GetInteractable();
            _interactable.RegisterSettings(this);
        }

        public void Enable(IGameEntity entity)
        {
            _interactable.OnInteracted += OnInteracted;
            _isActive.Subscribe(IsActiveChanged);
            // Raises the events for the current value on enable, so listeners start with the right
            // state.
            RaiseStateEvents(_isActive.Value);
        }

        public void Disable(IGameEntity entity)
        {
            _interactable.OnInteracted -= OnInteracted;
            _isActive.Unsubscribe(IsActiveChanged);
        }

        private void OnInteracted(IGameEntity interactor)
        {
            if (IsActive)
                Extract(interactor);
            else
                Insert(interactor);
        }

        public void Activate()
        {
            if (IsActive) return;
            // Setting the reactive value reaches IsActiveChanged through the subscription made in
            // Enable, so state events fire only while the transfer is enabled.
            _isActive.Value = true;
        }

        public void Deactivate()
        {
            if (!IsActive) return;
            _isActive.Value = false;
        }

        private void IsActiveChanged(bool value) => RaiseStateEvents(value);

        /// <summary>
        /// Fires the change event first, then exactly one of activated or deactivated, each to code
        /// listeners before inspector listeners.
        /// </summary>
        private void RaiseStateEvents(bool isActive)
        {
            if (_isDebugging) Debug.Log($"OnActiveChanged: {isActive}");
            OnActiveChanged?.Invoke(isActive);
            _onActiveChanged?.Invoke(isActive);
            if (isActive)
            {
                if (_isDebugging) Debug.Log($"OnActivated");
                OnActivated?.Invoke();
                _onActivated?.Invoke();
            }
            else
            {
                if (_isDebugging) Debug.Log($"OnDeactivated");
                OnDeactivated?.Invoke();
                _onDeactivated?.Invoke();
            }
        }

        public bool Extract(IGameEntity interactor)
        {
            if (!IsActive) return false;
            var entityInteractable = interactor.GetVisualHolders();
            var point = entityInteractable.GetPoint(VisualHolderPoint.Head);
            // Extraction needs an empty head holder; an interactor already showing one gets false.
            if (point.IsShownHolder) return false;
            // Blocked
            if (CanExtract != null && !CanExtract(interactor)) return false;
            // Deactivate
            if (_deactivateOnExtract) Deactivate();
            
            // Execute            
            if (_isDebugging) Debug.Log($"OnExtracted");
            // If deactivation ran above, its state events have already fired before the holder is
            // shown and OnExtracted is raised.
            point.ShowHolder();
            OnExtracted?.Invoke(interactor);
            return true;
        }

        public bool Insert(IGameEntity interactor)
        {
            if (IsActive) return false;
            var entityInteractable = interactor.GetVisualHolders();
            var point = entityInteractable.GetPoint(VisualHolderPoint.Head);
            // Insertion is the mirror case: the interactor must be showing its head holder, which
            // is then hidden.
            if (!point.IsShownHolder) return false;
            // Blocked
            if (CanInsert != null && !CanInsert(interactor)) return false;
            // Activate
            Activate();
            
            // Execute
            if (_isDebugging) Debug.Log($"OnInserted");
            // Activate has already raised its events at this point, since IsActive was false on
            // entry.
            point.HideHolder();
            OnInserted?.Invoke(interactor);
            return true;
        }        
    }
}
