/*
 * Exposes one entity value, a reactive boolean stored under the key PlayerControllable, through
 * typed extension methods on IGameEntity. Each method is a one-line pass-through to the entity's
 * generic value store with that same key, so all of them read or change the same slot.
 * PlayerInstaller adds the value, and PlayerBehaviour keeps it equal to whether the player
 * currently holds control.
 */
using System.Runtime.CompilerServices;
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using JetBrains.Annotations;

namespace AtomicEntities.GameEntity.Elements
{
	/// <summary>
	/// Provides extension keys and typed accessors for gameobject player controllable values.
	/// </summary>
	[EntityExtensionsAPI]
	public static class PlayerAPI
	{
		/// <summary>
		/// The string passed here names the slot, and every accessor below uses this one key
		/// instance.
		/// </summary>
		public static readonly ValueKey<IGameEntity, IReactiveVariable<bool>> PlayerControllable = new("PlayerControllable");

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static IReactiveVariable<bool> GetPlayerControllable([NotNull] this IGameEntity entity) => entity.GetValue(PlayerControllable);
		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool TryGetPlayerControllable([NotNull] this IGameEntity entity, out IReactiveVariable<bool> value) => entity.TryGetValue(PlayerControllable, out value);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void AddPlayerControllable([NotNull] this IGameEntity entity, IReactiveVariable<bool> value) => entity.AddValue(PlayerControllable, value);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool HasPlayerControllable([NotNull] this IGameEntity entity) => entity.HasValue(PlayerControllable);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool DelPlayerControllable([NotNull] this IGameEntity entity) => entity.DelValue(PlayerControllable);
		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void SetPlayerControllable([NotNull] this IGameEntity entity, IReactiveVariable<bool> value) => entity.SetValue(PlayerControllable, value);
	}
}
