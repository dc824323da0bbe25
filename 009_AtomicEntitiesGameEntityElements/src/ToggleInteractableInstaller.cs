/*
 * Keeps a reactive boolean and pushes it to a list of Toggleables, flipping the boolean on each
 * completed interaction. While the entity is enabled, the installer subscribes to the value and
 * applies the current value once on enable, so the toggleables start in sync.
 * ToggleInteractableMono forwards Toggle and SetValue from a separate component.
 */
using AtomicEntities.GameEntity.Core;
using Atomic.Elements;
using Atomic.Entities;
using UnityEngine;
using UnityEngine.Events;
using Solbetor.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class ToggleInteractableInstaller : OnInteractedBaseInstaller
    {
        private const string DefaultsGroup = "Toogle";
        private const string UnityEventsGroup = "Unity Events";
        
        [SerializeField] private ReactiveBool _value = false;
        [SerializeField] private Toggleable[] _toggleables;
        [SerializeField, Space(15f)] private UnityEvent<bool> _onValueChanged;
        [SerializeField] private UnityEvent _onValueTrue;
        [SerializeField] private UnityEvent _onValueFalse;

        public override void Install(IGameEntity entity)
        {
            // The base call wires completed interactions to Toggle; this override only adds the
            // value subscription, paired with enable and disable.
            base.Install(entity);
            entity.WhenEnable(() =>
            {
                _value.Subscribe(OnToggleValueChanged);
                OnToggleValueChanged(_value.Value);
            });
            entity.WhenDisable(() =>
            {
                _value.Unsubscribe(OnToggleValueChanged);
            });
        }

        protected override void OnInteracted(IGameEntity interactor)
        {
            Toggle();
        }

        public void Toggle()
        {
            SetValue(!_value.Value);
        }

        public void SetValue(bool value)
        {
            _value.Value = value;
            
            // Toggleables are also set directly here, and the UnityEvents fire on every call, even
            // when the value did not change: onValueChanged first, then the true or false event.
            OnToggleValueChanged(value);
            
            _onValueChanged?.Invoke(value);
            if(value)
                _onValueTrue?.Invoke();
            else
                _onValueFalse?.Invoke();
        }

        private void OnToggleValueChanged(bool value)
        {
            foreach (var toggle in _toggleables)
            {
                toggle.Toggle = value;
            }
        }
    }

    /// <summary>
    /// Forwards Toggle and SetValue to the referenced installer and holds no state of its own.
    /// </summary>
    public sealed class ToggleInteractableMono : YuCoMonoBehaviour
    {
        [SerializeField] private ToggleInteractableInstaller _toggleInteractableInstaller;
        
        public void Toggle()
        {
            _toggleInteractableInstaller.Toggle();
        }

        public void SetValue(bool value)
        {
            _toggleInteractableInstaller.SetValue(value);
        }
    }
}
