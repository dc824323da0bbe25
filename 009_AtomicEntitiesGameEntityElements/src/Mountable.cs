/*
 * Holds the configuration and live state of a mount point. Other code reads its transforms,
 * durations and mount type, and writes Occupant and IsTransitioning to track who is mounted and
 * whether a transition is under way.
 */
using System;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class Mountable : IMountable, IGameEntityBehaviour
    {
        [Header("Transforms")] [SerializeField]
        private Transform _target;

        [SerializeField] private Transform _mountPoint;
        [SerializeField] private Transform _dismountPoint;

        [Header("Availability")] [SerializeField]
        private bool _canMount = true;

        [SerializeField] private bool _canDismount = true;

        [Header("Settings")] [SerializeField] private float _mountDuration = 0.5f;
        [SerializeField] private float _dismountDuration = 0.5f;
        [SerializeField] private MountType _mountType;

        public Transform Target => _target;
        public Transform MountPoint => _mountPoint;
        public Transform DismountPoint => _dismountPoint;
        /// <summary>
        /// Mounting needs the flag on, no occupant and no transition; dismounting needs the flag
        /// on, an occupant and no transition.
        /// </summary>
        public bool CanMount => _canMount && !IsOccupied && !IsTransitioning;
        public bool CanDismount => _canDismount && IsOccupied && !IsTransitioning;
        public float MountDuration => _mountDuration;
        public float DismountDuration => _dismountDuration;
        public MountType MountType => _mountType;

        /// <summary>
        /// Occupancy comes from Occupant alone, so setting Occupant to null frees the mount.
        /// </summary>
        public bool IsOccupied => Occupant != null;
        public IGameEntity Occupant { get; set; }
        public bool IsTransitioning { get; set; }
    }
}
