/*
 * Hides visual holders automatically after a per-point duration. Enable subscribes one handler per
 * holder to OnShown and starts timers for holders that are already shown; a show event starts or
 * restarts that point's timer, and a hide event cancels it. Tick counts timers down and hides
 * holders whose time has run out, and Disable unsubscribes the stored handlers and clears all
 * state. Points with no duration, or a duration of zero or less, never get a timer and stay shown
 * until hidden elsewhere.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Solbetor.Core;
using AtomicEntities.GameEntity.Core;
using Atomic.Entities;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class VisualHolders : IVisualHolders,
        IGameEntityInit,
        IGameEntityEnable,
        IGameEntityDisable,
        IGameEntityTick
    {
        public IYuCoVisualHolder GetPoint(VisualHolderPoint point)
        {
            // Returns null for a point with no holder.
            return _visualHolders.GetValueOrDefault(point);
        }

        private float GetDuration(VisualHolderPoint point)
        {
            return _visualDurations.GetValueOrDefault(point, 0);
        }

        public void Init(IGameEntity entity)
        {
        }

        public void Enable(IGameEntity entity)
        {
            // Drops leftover timers so that only holders shown now are timed.
            _timers.Clear();

            foreach (var kvp in _visualHolders)
            {
                var point = kvp.Key;
                var holder = kvp.Value;

                if (holder == null)
                    continue;

                // The closure captures the point, and the handler is stored so Disable can remove
                // the exact same delegate.
                Action<bool> handler = shown => OnHolderShown(point, shown);

                _handlers[point] = handler;
                holder.OnShown += handler;

                // A holder shown before enabling raises no event, so its timer is started here by
                // hand.
                if (holder.IsShownHolder)
                    OnHolderShown(point, true);
            }
        }

        public void Disable(IGameEntity entity)
        {
            foreach (var kvp in _handlers)
            {
                var point = kvp.Key;
                var handler = kvp.Value;
                // The holder is looked up again by point, so the holder map must not change
                // between Enable and Disable if the unsubscribe is to reach the same holder.
                var holder = GetPoint(point);

                if (holder != null)
                    holder.OnShown -= handler;
            }

            _handlers.Clear();
            _timers.Clear();
            _points.Clear();
            _expired.Clear();
        }

        public void Tick(IGameEntity entity, float deltaTime)
        {
            if (_timers.Count == 0)
                return;

            // A negative delta is treated as zero, so timers never grow.
            var dt = Mathf.Max(0f, deltaTime);

            _points.Clear();
            _expired.Clear();

            // Keys are copied first, because writing _timers while enumerating its keys would
            // invalidate the enumerator.
            foreach (var point in _timers.Keys)
            {
                _points.Add(point);
            }

            foreach (var point in _points)
            {
                if (_timers.TryGetValue(point, out var timer))
                {
                    timer -= dt;

                    // E.g. 0.1 remaining and a 0.25 step give -0.15, so the point expires.
                    if (timer <= 0f)
                        _expired.Add(point);
                    else
                        _timers[point] = timer;
                    
                }
            }

            foreach (var point in _expired)
            {
                // The timer is removed before hiding, so a hide event raised by HideHolder finds
                // nothing left to cancel.
                _timers.Remove(point);

                var holder = GetPoint(point);

                if (holder is { IsShownHolder: true })
                    holder.HideHolder();
            }

            _points.Clear();
            _expired.Clear();
        }

        private void OnHolderShown(VisualHolderPoint point, bool shown)
        {
            if (!shown)
            {
                _timers.Remove(point);
                return;
            }

            var duration = GetDuration(point);

            if (duration <= 0f)
            {
                _timers.Remove(point);
                return;
            }

            // Showing again overwrites any remaining time with the full duration.
            _timers[point] = duration;
        }

        [SerializeField] private YuCoSerializableDictionary<VisualHolderPoint, YuCoVisualHolderMono> _visualHolders;
        [SerializeField] private YuCoSerializableDictionary<VisualHolderPoint, float> _visualDurations;

        private readonly Dictionary<VisualHolderPoint, float> _timers = new();
        private readonly Dictionary<VisualHolderPoint, Action<bool>> _handlers = new();

        /// <summary>
        /// Reused scratch lists keep Tick from allocating.
        /// </summary>
        private readonly List<VisualHolderPoint> _points = new();
        private readonly List<VisualHolderPoint> _expired = new();
    }
}
