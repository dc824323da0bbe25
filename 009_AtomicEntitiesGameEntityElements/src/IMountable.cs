/*
 * Contract for something an entity can mount: mount and dismount transforms and durations,
 * permission flags, a mount type, and an occupant and transition flag that the mounting code sets.
 */
using UnityEngine;
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public interface IMountable
    {
        Transform Target { get; }
        Transform MountPoint { get; }
        Transform DismountPoint { get; }
        bool CanMount { get; }
        bool CanDismount { get; }
        float MountDuration { get; }
        float DismountDuration { get; }
        MountType MountType { get; }
        bool IsOccupied { get; }
        IGameEntity Occupant { get; set; }
        bool IsTransitioning { get; set; }
    }
}
