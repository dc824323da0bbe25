/*
 * Base for components driven by a reactive boolean: OnToggle runs on every value change while
 * enabled, and once with the current value on each enable, so the visual state catches up with
 * changes made while disabled.
 */
using Atomic.Elements;
using UnityEngine;
using Solbetor.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public abstract class Toggleable : YuCoMonoBehaviour,
        IToggleable
    {
        public bool Toggle
        {
            get => _toggle.Value;
            set => _toggle.Value = value;
        }

        protected abstract void OnToggle(bool value);

        private void OnEnable()
        {
            _toggle.Subscribe(OnToggle);
            OnToggle(_toggle.Value);
        }

        private void OnDisable()
        {
            _toggle.Unsubscribe(OnToggle);
        }

        [SerializeField] protected ReactiveBool _toggle = false;
    }
}
