/*
 * Tracks which control source drives the entity and reports each handover as a release of the old
 * source followed by an acquire of the new one.
 */
using System;
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class Control : IControl
    {
        public ControlSource Source { get; private set; }
        public bool IsControlledBy(ControlSource source) => Source == source;
        public event Action<ControlSource> OnAcquiredControl;
        public event Action<ControlSource> OnReleasedControl;

        public void AcquireControl(ControlSource source)
        {
            // Acquiring the current source again does nothing and raises no events.
            if (Source == source) return;
            var previousSource = Source;
            Source = source;
            OnReleasedControl?.Invoke(previousSource);
            OnAcquiredControl?.Invoke(source);
        }

        public void ReleaseControl()
        {
            // Releasing hands control to AI, not None; only None stays unchanged, and releasing
            // while AI already controls still raises both events.
            if (Source == ControlSource.None) return;
            var previousSource = Source;
            Source = ControlSource.AI;
            OnReleasedControl?.Invoke(previousSource);
            OnAcquiredControl?.Invoke(Source);
        }
    }
}
