/*
 * Lets a player entity interact with whatever its select component currently has selected, acting
 * as a player-intent candidate. CanActionHandle passes only when Condition holds, a selected
 * entity with an interactable exists and the input matches that interactable's mode. ActionExecute
 * then calls Interact, which raises OnInteracted with the selected entity only when the target
 * reports a completed interaction. Init must run first; until then _select is null and CanInteract
 * stays false.
 */
using System;
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class InteractSelected : IInteractSelected, IPlayerIntentCandidate, IGameEntityInit
    {
        public IExpression<bool> Condition { get; private set; } = new AndExpression(4);
        
        private ISelect _select;
        private IGameEntity _entity;
        
        public int ActionPriority => 0;
        public event Action<IGameEntity> OnInteracted;
        
        public bool CanInteract => _select != null && _select.HasSelected && _select.Selected != null && _select.Selected.HasInteractable();
        
        public void Interact(float deltaTime)
        {
            if (!CanInteract) return;
            
            var selected = _select.Selected;
            if (selected != null && selected.GetInteractable().Interact(_entity))
            {
                OnInteracted?.Invoke(selected);
            }
        }

        public void Init(IGameEntity entity)
        {
            _entity = entity;
            _select = entity.GetSelect();
        }

        public void UpdateIntent(in PlayerIntent intent, float deltaTime) { }

        public bool CanActionHandle(in PlayerIntent intent, float deltaTime)
        {
            if (!Condition.Invoke()) return false;
            
            if (!CanInteract) return false;
            
            // Press mode needs the down edge, while Hold mode needs the held flag, so a hold
            // target keeps being fed for as long as the button reads as held; any other mode is
            // never handled.
            var mode = _select.Selected.GetInteractable().Mode;
            return mode switch
            {
                InteractionMode.Press => intent.Input.InteractDown,
                InteractionMode.Hold => intent.Input.InteractHold,
                _ => false,
            };
        }

        public void ActionExecute(in PlayerIntent intent, float deltaTime)
        {
            Interact(deltaTime);
        }
    }
}
