/*
 * Reacts when its entity's interactable completes an interaction. It fires a serialized
 * UnityEvent, then calls Click on every listed Clickable in array order.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;
using UnityEngine.Events;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class ClickInteractableInstaller : OnInteractedBaseInstaller
    {
        private const string DefaultsGroup = "Defaults";
        private const string UnityEventsGroup = "Unity Events";
        
        [SerializeField] private Clickable[] _clickables;
        [SerializeField, Space(15f)] private UnityEvent _onClicked;

        protected override void OnInteracted(IGameEntity interactor)
        {
            // The UnityEvent listeners run before any clickable is clicked.
            _onClicked?.Invoke();
            foreach (var clickable in _clickables)
            {
                clickable.Click();
            }
        }
    }
}
