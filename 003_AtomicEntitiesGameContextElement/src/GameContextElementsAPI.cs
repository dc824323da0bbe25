/*
 * Typed extension methods for reading and writing the game context's player-context value. All six
 * forward to the entity's generic value store with the Id of the one PlayerContext key, so they
 * share a single slot.
 */
#region

using System.Runtime.CompilerServices;
using Atomic.Entities;
using AtomicEntities.GameContext.Core;
using AtomicEntities.PlayerContext.Core;

#endregion

namespace AtomicEntities.GameContext.Elements
{
    [EntityExtensionsAPI]
    public static class GameContextElementsAPI
    {
        #region Public Static Properties

        /// <summary>
        /// Key named "PlayerContext". Its Id is what every method below passes to the entity, so
        /// changing this key moves all of them together.
        /// </summary>
        public static readonly ValueKey<IGameContext, IPlayerContext> PlayerContext = new("PlayerContext");

        #endregion


        #region Public Static Methods

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IPlayerContext GetPlayerContext(this IGameContext entity)
        {
            // Reads the value as IPlayerContext; use TryGetPlayerContext when the slot may be
            // empty.
            return entity.GetValue<IPlayerContext>(PlayerContext.Id);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryGetPlayerContext(this IGameContext entity, out IPlayerContext value)
        {
            // Returns the entity's TryGetValue result for the key, with the value handed back
            // through the out parameter.
            return entity.TryGetValue(PlayerContext.Id, out value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void AddPlayerContext(this IGameContext entity, IPlayerContext value)
        {
            entity.AddValue(PlayerContext.Id, value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasPlayerContext(this IGameContext entity)
        {
            return entity.HasValue(PlayerContext.Id);
        }

        /// <summary>
        /// Returns the entity's DelValue result for the key unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool DelPlayerContext(this IGameContext entity)
        {
            return entity.DelValue(PlayerContext.Id);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void SetPlayerContext(this IGameContext entity, IPlayerContext value)
        {
            // Goes through SetValue, whereas AddPlayerContext goes through AddValue; both use the
            // same key Id.
            entity.SetValue(PlayerContext.Id, value);
        }

        #endregion
    }
}
