/*
 * Bit flags for the mechanics an entity may use, combined with ExtAdd, and an interface that
 * receives a changed set.
 */
using System;

namespace Solbetor.Core
{
    [Flags]
    public enum YuCoCapabilityMechanicFlags
    {
        None = 0,
        CanWalk = 1,
        CanSprint = 2,
        CanJump = 4
    }

    public static class YuCoCapabilityMechanicFlagsExtensions
    {
        /// <summary>
        /// Bitwise OR: CanWalk.ExtAdd(CanJump) gives 5; adding a flag already set changes nothing.
        /// </summary>
        public static YuCoCapabilityMechanicFlags ExtAdd(this YuCoCapabilityMechanicFlags flags, YuCoCapabilityMechanicFlags add) => flags | add;
    }

    /// <summary>
    /// The mechanics an entity may use right now.
    /// </summary>
    public interface IYuCoMechanicFlags
    {
        void CapabilityChange(YuCoCapabilityMechanicFlags flags);
    }
}
