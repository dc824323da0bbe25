/*
 * Keeps the entity's shared AI-enabled flag in step with who controls it: the flag is true only
 * while the control source is AI. The AI behaviours and nodes read this flag.
 */
using System;
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class AiEnabledBehaviour : IGameEntityInit, IGameEntityEnable, IGameEntityDisable
    {
        [SerializeField] private ReactiveVariable<bool> _aiEnabled = true;

        private IControl _control;

        public void Install(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            // Install must run before any behaviour calls GetAiEnabled, since it is what registers
            // the variable.
            entity.AddAiEnabled(_aiEnabled);
            entity.AddBehaviour(this);
        }

        public void Init(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            _control = entity.GetControl();
        }

        public void Enable(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            _control.OnAcquiredControl += OnAcquiredControl;
            // Syncing right after subscribing sets the flag from the current source instead of
            // waiting for the next control change.
            OnAcquiredControl(_control.Source);
        }

        public void Disable(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            _control.OnAcquiredControl -= OnAcquiredControl;
        }

        private void OnAcquiredControl(ControlSource source)
        {
            _aiEnabled.Value = source == ControlSource.AI;
        }
    }
}
