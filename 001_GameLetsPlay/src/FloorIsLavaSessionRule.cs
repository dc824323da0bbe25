/*
 * Runs a "floor is lava" play session: Starting captures the session's players, registers a
 * completion condition, swaps materials on lava surfaces, arms active collect zones and pushes
 * title and score to the view. Playing advances the timer and sends any player standing on a lava
 * surface back to its start point. Completed or Canceled report a FloorIsLavaResult, then
 * ClearSession unwinds every change. Finishing is allowed once the collected count reaches the
 * zone count. All state lives in fields that Starting fills, so Starting must run before Playing,
 * and Dispose nulls the player set and context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using UnityEngine;
using Solbetor.Core;
using Solbetor.Kinematic.Engine;
using Solbetor.QuickOutline;
using Object = UnityEngine.Object;

namespace Game.LetsPlay
{
	public sealed class FloorIsLavaSessionRule : IPlaySessionRule
	{
		private readonly List<ICollectZone> _collectZones = new();
		/// <summary>
		/// Maps each renderer under a lava Surface to its shared material from before the swap, so
		/// RestoreSurfaces can put it back.
		/// </summary>
		private readonly Dictionary<UnityEngine.MeshRenderer, UnityEngine.Material> _meshRenderers = new();
		private readonly FloorIsLavaSessionRuleConfig _config;
		private readonly IYuCoLocalization _localization;
		private IPlaySessionContext _entity;
		private HashSet<IGameEntity> _playersInSession;
		/// <summary>
		/// _collectItems counts accepted interactions; _countZones is fixed when the zones are
		/// armed at start.
		/// </summary>
		private int _lavaHits, _collectItems, _countZones;
		private float _elapsedTime;

		public FloorIsLavaSessionRule(FloorIsLavaSessionRuleConfig config)
		{
			_config = config;
			// Localization is resolved once, at construction, from the application container.
			_localization = YuCoApplication.Current.Get<IYuCoLocalization>();
		}

		public void Starting(IPlaySessionContext entity, float deltaTime)
		{
			_entity = entity;
			_playersInSession = entity.GetPlayersInSession();
			// _entity must be assigned before this call, because the subscription and every
			// Initialize step below read it.
			SubscribeSession();
			
			InitializePlayers();
			InitializeSurfaces();
			InitializeCollectZones();
			InitializeUI();
			
			// The counters are reset after the zones are armed; InitializeCollectZones has already
			// shown a score of 0 out of the zone count.
			ResetStats();
			ResetTimer();
		}

		private void InitializeCollectZones()
		{
			_collectZones.Clear();
			// Inactive objects are excluded, so zones hidden at start are not armed or counted;
			// OfType keeps only the zones that implement ICollectZone.
			var collectZones = Object.FindObjectsByType<BaseInteractableZone>(FindObjectsInactive.Exclude, FindObjectsSortMode.None)
				.OfType<ICollectZone>()
				.ToArray();
			_collectZones.AddRange(collectZones);
			foreach (var collectZone in _collectZones)
			{
				EnableCollectZone(collectZone);
			}

			// With no zones this is 0, and CanPlayerFinish is true from the first check (0 >= 0).
			_countZones = _collectZones.Count;
			_entity.GetPlaySessionUpdateScoreViewAction().Invoke(0, _countZones);
		}

		private void EnableCollectZone(ICollectZone collectZone)
		{
			if (collectZone.GameObject.activeSelf == false)
			{
				collectZone.GameObject.SetActive(true);
			}
			
			collectZone.CollectEnabled = true;
			collectZone.OnInteracted += OnCollectZoneInteracted;
			var defaultLayer = YuCoGameLayers.GetDefaultLayer();
			// The layer is only moved when the zone sits on the default layer; DisposeCollectZones
			// reverts it only if it still has the interactable layer.
			if (collectZone.GameObject.layer == defaultLayer)
			{
				collectZone.GameObject.layer = _config.LayerForInteractable;
			}
			
			var outline = collectZone.GameObject.GetComponent<YuQuOutline>();
			if (outline != null)
			{
				outline.EnableOutline();
			}
		}
		
		private void DisposeCollectZones()
		{
			foreach (var collectZone in _collectZones)
			{
				collectZone.CollectEnabled = false;
				collectZone.OnInteracted -= OnCollectZoneInteracted;
				if (collectZone.GameObject.layer == _config.LayerForInteractable)
				{
					collectZone.GameObject.layer = YuCoGameLayers.GetDefaultLayer();
				}
				
				var outline = collectZone.GameObject.GetComponent<YuQuOutline>();
				if (outline != null)
				{
					outline.DisableOutline();
				}
				
				// Any zone left inactive is switched back on, so every armed zone is visible again
				// after the session.
				if (collectZone.GameObject.activeSelf == false)
				{
					collectZone.GameObject.SetActive(true);
				}
			}
			_collectZones.Clear();
		}

		private void OnCollectZoneInteracted(IGameEntity player)
		{
			// Interactions from entities outside the session are ignored; each accepted one adds
			// one and refreshes the view, e.g. the third of five zones shows (3, 5).
			if (_playersInSession.Contains(player) == false)
				return;
			
			_collectItems++;
			_entity.GetPlaySessionUpdateScoreViewAction().Invoke(_collectItems, _countZones);
		}

		public void Playing(IPlaySessionContext entity, float deltaTime)
		{
			UpdateTimer(deltaTime);
			UpdatePlayers();
		}

		public void Completed(IPlaySessionContext entity, float deltaTime)
		{
			// The result is taken before ClearSession, which zeroes _collectItems through Dispose.
			var result = new FloorIsLavaResult(_collectItems, _countZones, _lavaHits, _elapsedTime);
			entity.GetPlaySessionCompleteViewAction().Invoke(result);
			ClearSession(entity);
		}

		public void Canceled(IPlaySessionContext entity, float deltaTime)
		{
			var result = new FloorIsLavaResult(_collectItems, _countZones, _lavaHits, _elapsedTime);
			entity.GetPlaySessionCancelViewAction().Invoke(result);
			ClearSession(entity);
		}

		public void ClearSession(IPlaySessionContext entity)
		{
			// The view is blanked, then the condition is removed; UnsubscribeSession must run
			// before Dispose because Dispose nulls _entity.
			entity.GetPlaySessionUpdateScoreViewAction().Invoke(0, 0);
			entity.GetPlaySessionUpdateTitleTaskViewAction().Invoke(string.Empty, string.Empty);
			UnsubscribeSession();
			Dispose();
		}

		public void Dispose()
		{
			DisposePlayers();
			DisposeCollectZones();
			RestoreSurfaces();
			// DisposeUI runs before _entity is nulled, so a locale change can no longer reach
			// UpdateUiText with a null context.
			DisposeUI();
			// Only _collectItems is reset here; lava hits and time are reset by the next Starting,
			// and the zone count by InitializeCollectZones.
			_collectItems = 0;
			_playersInSession = null;
			_entity = null;
		}

		private void SubscribeSession()
		{
			// Adds this rule's check to the session's completion conditions; the session decides
			// when to query it.
			_entity.GetPlaySessionCompleteCondition().Add(OnPlaySessionCompleteCondition);
		}

		private void UnsubscribeSession()
		{
			_entity.GetPlaySessionCompleteCondition().Remove(OnPlaySessionCompleteCondition);
		}

		private bool OnPlaySessionCompleteCondition()
		{
			return CanPlayerFinish();
		}

		private void InitializePlayers()
		{
			foreach (var player in _playersInSession)
			{
				// Any runtime entity function already on the player is replaced by one bound to
				// this rule.
				if (player.HasRuntimeEntityFunction())
				{
					player.DelRuntimeEntityFunction();
				}

				player.AddRuntimeEntityFunction(new InlineFunction<IGameEntity, bool>(OnPlaySessionComplete));
			}
		}

		private void UpdatePlayers()
		{
			foreach (var player in _playersInSession)
			{
				var motonr = player.GetHumanMotor().Motor;
				// Players without a motor or not stably grounded are skipped, so a player over
				// lava is only respawned once it lands.
				if (!motonr || motonr.GroundingStatus.IsStableOnGround == false)
					continue;

				var ground = motonr.GroundingStatus.GroundCollider;
				// The Surface must be on the ground collider's own GameObject; TryGetComponent
				// does not search parents.
				if (ground && ground.TryGetComponent<Surface>(out var surface) && surface.SurfaceType == SurfaceType.Lava)
				{
					Respawn(player, motonr);
				}
			}
		}

		private void DisposePlayers()
		{
			if (_playersInSession == null)
				return;
			
			foreach (var player in _playersInSession)
			{
				if (player.HasRuntimeEntityFunction())
				{
					player.DelRuntimeEntityFunction();
				}
			}
		}
		
		private bool OnPlaySessionComplete(IGameEntity player)
		{
			// The per-player check is false for outsiders; otherwise it is the same shared count
			// check.
			if (_playersInSession.Contains(player) == false)
				return false;

			return CanPlayerFinish();
		}

		private bool CanPlayerFinish()
		{
			return _collectItems >= _countZones;
		}

		private void Respawn(IGameEntity player, YuKiMotor motor)
		{
			var transformStartPoint = player.GetTransformStartPoint();
			// Without a start point no hit is counted and the player is not moved, so the same
			// check repeats on the next frame.
			if (transformStartPoint.Value == null)
				return;

			RegisterLavaHit();
			motor.SetTransformPositionAndRotation(transformStartPoint.Value.position, transformStartPoint.Value.rotation, true);
			// After the teleport the session state is set to Respawn.
			_entity.GetPlaySessionState().Value = PlaySessionState.Respawn;
		}

		private void ResetStats()
		{
			_lavaHits = 0;
			_collectItems = 0;
		}

		private void RegisterLavaHit()
		{
			_lavaHits++;
		}

		private void InitializeSurfaces()
		{
			// Inactive surfaces are included, so hidden lava also gets the lava material.
			var surfaces = Object.FindObjectsByType<Surface>(FindObjectsInactive.Include, FindObjectsSortMode.None);
			_meshRenderers.Clear();
			foreach (var surface in surfaces)
			{
				if (surface.SurfaceType == SurfaceType.Lava)
				{
					SaveSurfaceMaterials(surface);
					ChangeSurfaceMaterial(surface, _config.LavaMaterial);
				}
			}
		}

		private void SaveSurfaceMaterials(Surface surface)
		{
			var meshRenderers = surface.GetComponentsInChildren<UnityEngine.MeshRenderer>();
			foreach (var meshRenderer in meshRenderers)
			{
				// TryAdd keeps the first material seen, so a renderer under nested Surfaces
				// restores its true original. The shared material is kept, so no per-renderer copy
				// is made.
				_meshRenderers.TryAdd(meshRenderer, meshRenderer.sharedMaterial);
			}
		}

		private void ChangeSurfaceMaterial(Surface surface, UnityEngine.Material material)
		{
			var meshRenderers = surface.GetComponentsInChildren<UnityEngine.MeshRenderer>();
			foreach (var meshRenderer in meshRenderers)
			{
				meshRenderer.material = material;
			}
		}
		
		private void RestoreSurfaces()
		{
			foreach (var kvp in _meshRenderers)
			{
				// Writes back the saved shared material; the map is then cleared, so a second
				// restore does nothing.
				kvp.Key.sharedMaterial = kvp.Value;
			}

			_meshRenderers.Clear();
		}

		private void ResetTimer()
		{
			_elapsedTime = 0f;
		}

		private void UpdateTimer(float deltaTime)
		{
			_elapsedTime += deltaTime;
			// The elapsed total is the sum of the deltaTime values passed to Playing, formatted
			// and sent to the view every frame.
			_entity.GetPlaySessionUpdateTimerViewAction().Invoke(_elapsedTime.ExtFormatTimeElapsed());
		}

		private void InitializeUI()
		{
			// Title and task are re-sent on every locale change until DisposeUI unsubscribes.
			_localization.OnLocaleChanged += UpdateUiText;
			UpdateUiText();
		}

		private void UpdateUiText()
		{
			var title = _localization.Get(_config.title);
			var task = _localization.Get(_config.task);
			_entity.GetPlaySessionUpdateTitleTaskViewAction().Invoke(title, task);
		}

		private void DisposeUI()
		{
			_localization.OnLocaleChanged -= UpdateUiText;
		}
	}

	/// <summary>
	/// Immutable snapshot of collected items, zone total, lava hits and accumulated time, passed to
	/// the complete and cancel views.
	/// </summary>
	public readonly struct FloorIsLavaResult
	{
		public readonly int CollectItems;
		public readonly int CollectItemsTotal;
		public readonly int LavaHits;
		public readonly float Time;

		public FloorIsLavaResult(int collectItems, int collectItemsTotal, int lavaHits, float time)
		{
			CollectItems = collectItems;
			CollectItemsTotal = collectItemsTotal;
			LavaHits = lavaHits;
			Time = time;
		}
	}
}
