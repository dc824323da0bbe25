/*
 * Tracks which ControlSource drives an entity, with events raised when a source acquires control
 * and when control is released.
 */
using System;

namespace AtomicEntities.GameEntity.Elements
{
    public interface IControl
    {
        ControlSource Source { get; }
        bool IsControlledBy(ControlSource source);
        event Action<ControlSource> OnAcquiredControl;
        event Action<ControlSource> OnReleasedControl;
        void AcquireControl(ControlSource source);
        void ReleaseControl();
    }
}
