/*
 * Declares the typed keys for the play session entity's values, with inline extension methods that
 * add and read each value by its key Id. PlaySessionInstaller calls every Add method once while
 * filling the entity, and PlaySessionBehaviour and the running rule read the values back with the
 * Get methods, so a value must be added before it is read. Each Get reads with the same type its
 * key declares, so a value added under one key comes back with that type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;

namespace Game.LetsPlay
{
	[EntityExtensionsAPI]
	public static class PlaySessionElementsAPI
	{
		/// <summary>
		/// The players the session's rule plays with; joining adds one.
		/// </summary>
		public static readonly ValueKey<IPlaySessionContext, HashSet<IGameEntity>> PlayersInSession = new(nameof(PlayersInSession));

		/// <summary>
		/// PlaySessionBehaviour starts a rule only when this set is non-empty and clears it when a
		/// session ends, so the same set object serves every session.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static HashSet<IGameEntity> GetPlayersInSession(this IPlaySessionContext entity) => entity.GetValue<HashSet<IGameEntity>>(PlayersInSession.Id);

		/// <summary>
		/// The installer passes an empty set; being a HashSet, it holds a player only once however
		/// often that player joins.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void AddPlayersInSession(this IPlaySessionContext entity, HashSet<IGameEntity> value) => entity.AddValue(PlayersInSession.Id, value);

		/// <summary>
		/// Collected and total count.
		/// </summary>
		public static readonly ValueKey<IPlaySessionContext, Action<int, int>> PlaySessionUpdateScoreViewAction = new(nameof(PlaySessionUpdateScoreViewAction));

		/// <summary>
		/// The installer's view logs the two numbers as collected/total, so 3 and 10 print as
		/// "Score 3/10".
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Action<int, int> GetPlaySessionUpdateScoreViewAction(this IPlaySessionContext entity) => entity.GetValue<Action<int, int>>(PlaySessionUpdateScoreViewAction.Id);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void AddPlaySessionUpdateScoreViewAction(this IPlaySessionContext entity, Action<int, int> value) => entity.AddValue(PlaySessionUpdateScoreViewAction.Id, value);

		/// <summary>
		/// Localized title and task; empty when cleared.
		/// </summary>
		public static readonly ValueKey<IPlaySessionContext, Action<string, string>> PlaySessionUpdateTitleTaskViewAction = new(nameof(PlaySessionUpdateTitleTaskViewAction));

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Action<string, string> GetPlaySessionUpdateTitleTaskViewAction(this IPlaySessionContext entity) => entity.GetValue<Action<string, string>>(PlaySessionUpdateTitleTaskViewAction.Id);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void AddPlaySessionUpdateTitleTaskViewAction(this IPlaySessionContext entity, Action<string, string> value) => entity.AddValue(PlaySessionUpdateTitleTaskViewAction.Id, value);

		/// <summary>
		/// Elapsed time, formatted.
		/// </summary>
		public static readonly ValueKey<IPlaySessionContext, Action<string>> PlaySessionUpdateTimerViewAction = new(nameof(PlaySessionUpdateTimerViewAction));

		/// <summary>
		/// The installer's timer view logs only when the text differs from the last text it got, so
		/// calling this every frame logs once per change.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Action<string> GetPlaySessionUpdateTimerViewAction(this IPlaySessionContext entity) => entity.GetValue<Action<string>>(PlaySessionUpdateTimerViewAction.Id);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void AddPlaySessionUpdateTimerViewAction(this IPlaySessionContext entity, Action<string> value) => entity.AddValue(PlaySessionUpdateTimerViewAction.Id, value);

		/// <summary>
		/// The complete and cancel views take the same FloorIsLavaResult; the installer's views log
		/// its collected and total items, lava hits and formatted time.
		/// </summary>
		public static readonly ValueKey<IPlaySessionContext, Action<FloorIsLavaResult>> PlaySessionCompleteViewAction = new(nameof(PlaySessionCompleteViewAction));

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Action<FloorIsLavaResult> GetPlaySessionCompleteViewAction(this IPlaySessionContext entity) => entity.GetValue<Action<FloorIsLavaResult>>(PlaySessionCompleteViewAction.Id);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void AddPlaySessionCompleteViewAction(this IPlaySessionContext entity, Action<FloorIsLavaResult> value) => entity.AddValue(PlaySessionCompleteViewAction.Id, value);

		public static readonly ValueKey<IPlaySessionContext, Action<FloorIsLavaResult>> PlaySessionCancelViewAction = new(nameof(PlaySessionCancelViewAction));

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Action<FloorIsLavaResult> GetPlaySessionCancelViewAction(this IPlaySessionContext entity) => entity.GetValue<Action<FloorIsLavaResult>>(PlaySessionCancelViewAction.Id);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void AddPlaySessionCancelViewAction(this IPlaySessionContext entity, Action<FloorIsLavaResult> value) => entity.AddValue(PlaySessionCancelViewAction.Id, value);

		/// <summary>
		/// The running rule adds its members; the session completes once they all hold.
		/// </summary>
		public static readonly ValueKey<IPlaySessionContext, IExpression<bool>> PlaySessionCompleteCondition = new(nameof(PlaySessionCompleteCondition));

		/// <summary>
		/// PlaySessionBehaviour invokes this once per tick after the rule's Playing step; a true
		/// result runs the rule's Completed step and ends the session.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static IExpression<bool> GetPlaySessionCompleteCondition(this IPlaySessionContext entity) => entity.GetValue<IExpression<bool>>(PlaySessionCompleteCondition.Id);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void AddPlaySessionCompleteCondition(this IPlaySessionContext entity, IExpression<bool> value) => entity.AddValue(PlaySessionCompleteCondition.Id, value);

		/// <summary>
		/// PlaySessionBehaviour sets Starting, then Playing, then Completed or Canceled; writing
		/// Canceled from elsewhere makes the next tick cancel the running rule.
		/// </summary>
		public static readonly ValueKey<IPlaySessionContext, IReactiveVariable<PlaySessionState>> PlaySessionState = new(nameof(PlaySessionState));

		/// <summary>
		/// The behaviour writes Playing here before every playing tick, so a value the rule writes
		/// during its Playing step is seen by the next tick's Canceled check and then overwritten.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static IReactiveVariable<PlaySessionState> GetPlaySessionState(this IPlaySessionContext entity) => entity.GetValue<IReactiveVariable<PlaySessionState>>(PlaySessionState.Id);

		/// <summary>
		/// The installer adds a ReactiveVariable with a subscriber that logs each change.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void AddPlaySessionState(this IPlaySessionContext entity, IReactiveVariable<PlaySessionState> value) => entity.AddValue(PlaySessionState.Id, value);
	}
}
