/*
 * Drives press and hold interactions: Interact is the input path, Tick keeps hold progress and
 * cancellation current between calls, and both reset state when the effective mode changes.
 * Settings come from registered settings first, then an IInteractionSettings component on the
 * assigned GameObject, then the serialized fields. A hold survives only while Interact is called
 * on consecutive frames. Completion ends the hold, then raises OnInteracted and starts the
 * RepeatDelay cooldown.
 */
using System;
using AtomicEntities.GameEntity.Core;
using UnityEngine;
using UnityEngine.Events;

namespace AtomicEntities.GameEntity.Elements
{
    /// <summary>
    /// Default Interactable implementation.
    /// 
    /// - Press / Hold support
    /// - Hold fires Begin → Progress → End
    /// - Tick advances hold progress over time
    /// - Visual events fire on state change; OnInteracted only on completion
    /// </summary>
    [Serializable]
    public sealed class Interactable : IInteractable, IGameEntityTick
    {
        [SerializeField] private bool _isDebugging;
        [SerializeField] private InteractionMode _mode;
        [SerializeField, Min(0f)] private float _holdDuration = 0.5f;
        [SerializeField, Min(0f)] private float _repeatDelay;
        [SerializeField] private GameObject _externalSettings;
        
        [SerializeField] private UnityEvent<IGameEntity> _onInteracted;
        [SerializeField] private UnityEvent _onHoldBegin;
        [SerializeField] private UnityEvent<float> _onHoldProgress;
        [SerializeField] private UnityEvent _onHoldEnd;

        private float _nextInteractTime;
        /// <summary>
        /// -1 means no hold is active; any value of zero or more is the Time.time at which the hold
        /// began.
        /// </summary>
        private float _holdStartTime = -1f;
        private float _holdProgress;
        /// <summary>
        /// Frame of the latest Interact call in hold mode, compared with Time.frameCount to detect
        /// a hold that stopped being fed.
        /// </summary>
        private int _lastInteractFrame = -1;

        private GameObject _cachedSettingsObject;
        private IInteractionSettings _cachedInteractionSettings;
        private IInteractionSettings _registeredSettings;

        private InteractionMode _lastMode;
        private bool _hasLastMode;

        public event Action<IGameEntity> OnInteracted;
        public event Action OnHoldBegin;
        public event Action<float> OnHoldProgress;
        public event Action OnHoldEnd;

        private IInteractionSettings ExternalSettings
        {
            get
            {
                if (_registeredSettings != null)
                    return _registeredSettings;

                if (_externalSettings == null)
                {
                    _cachedSettingsObject = null;
                    _cachedInteractionSettings = null;
                    return null;
                }

                // GetComponent runs only when the assigned object changes; an object without the
                // component caches null, so the serialized fields are used.
                if (_cachedSettingsObject != _externalSettings)
                {
                    _cachedSettingsObject = _externalSettings;
                    _cachedInteractionSettings = _externalSettings.GetComponent<IInteractionSettings>();
                }

                return _cachedInteractionSettings;
            }
        }

        public InteractionMode Mode => ExternalSettings?.Mode ?? _mode;
        /// <summary>
        /// Values from any source are clamped to zero or more, so a negative duration completes a
        /// hold on its first call and a negative delay means no cooldown.
        /// </summary>
        public float HoldDuration => Mathf.Max(0f, ExternalSettings?.HoldDuration ?? _holdDuration);
        public float RepeatDelay => Mathf.Max(0f, ExternalSettings?.RepeatDelay ?? _repeatDelay);
        public float HoldProgress => _holdProgress;

        public void RegisterSettings(IInteractionSettings settings)
        {
            // Registering the same reference again keeps an active hold; a different one,
            // including null to fall back to the other sources, cancels it first.
            if (ReferenceEquals(_registeredSettings, settings))
                return;

            ResetInteraction();
            _registeredSettings = settings;
        }

        public bool Interact(IGameEntity interactor)
        {
            var currentMode = Mode;

            // Handle mode change
            if (!_hasLastMode || _lastMode != currentMode)
            {
                // Also runs on the very first call, where it only zeroes progress because no hold
                // exists yet.
                ResetInteraction();
                _lastMode = currentMode;
                _hasLastMode = true;
            }

            switch (currentMode)
            {
                case InteractionMode.Press:
                    // Example: with RepeatDelay 1 and a press completed at Time.time 5, presses
                    // are refused until 6.
                    if (Time.time < _nextInteractTime)
                        return false;
                    return CompleteInteraction(interactor);

                case InteractionMode.Hold:
                    return ProcessHold(interactor);

                default:
                    return false;
            }
        }

        private bool ProcessHold(IGameEntity interactor)
        {
            // Detect hold cancellation (no Interact() call for > 1 frame)
            if (_holdStartTime >= 0f && Time.frameCount - _lastInteractFrame > 1)
                ResetInteraction();

            // Stamping the frame keeps the hold fed. Example: calls on frames 100 and 101 keep it,
            // but skipping 101 makes the gap 2 on frame 102, which cancels the hold first.
            _lastInteractFrame = Time.frameCount;

            if (Time.time < _nextInteractTime)
                return false;

            // Start new hold
            if (_holdStartTime < 0f)
            {
                _holdStartTime = Time.time;
                _holdProgress = 0f;
                
                if(_isDebugging)
                    Debug.Log("OnHoldBegin");
                
                OnHoldBegin?.Invoke();
                _onHoldBegin?.Invoke();
                RaiseHoldProgress(0f);
            }

            UpdateHoldProgress();

            // Below 1 the call returns false, so callers see true only on the completing call. The
            // reset runs before completion, so listeners get progress 0 and the hold end events
            // before OnInteracted.
            if (_holdProgress < 1f)
                return false;

            // Complete hold
            ResetInteraction();
            return CompleteInteraction(interactor);
        }

        private void UpdateHoldProgress()
        {
            if (_holdStartTime < 0f)
                return;

            var duration = HoldDuration;
            // Example: HoldDuration 0.5 and a hold begun at 2.0 give 0.6 at 2.3 and clamp to 1
            // from 2.5; a zero duration reaches 1 at once.
            var progress = duration <= 0f ? 1f : Mathf.Clamp01((Time.time - _holdStartTime) / duration);

            // Skips raising events when progress has not changed enough to matter; reaching 1
            // always counts, or a value a hair below 1 would never complete the hold.
            if (Mathf.Approximately(_holdProgress, progress) && progress < 1f)
                return;

            RaiseHoldProgress(progress);
        }

        private void RaiseHoldProgress(float progress)
        {
            _holdProgress = progress;
            OnHoldProgress?.Invoke(progress);
            _onHoldProgress?.Invoke(progress);
        }

        private bool CompleteInteraction(IGameEntity interactor)
        {
            _nextInteractTime = Time.time + RepeatDelay;
            RaiseInteracted(interactor);
            return true;
        }

        /// <summary>
        /// Resets hold interaction state to Idle.
        /// Called automatically when hold is cancelled or completed, mode changes, or settings are registered.
        /// </summary>
        public void ResetInteraction()
        {
            var holdWasActive = _holdStartTime >= 0f;

            _holdStartTime = -1f;
            _lastInteractFrame = -1;

            // With no active hold, progress is zeroed silently and no end events fire.
            if (!holdWasActive)
            {
                _holdProgress = 0f;
                return;
            }

            // Progress listeners get a final 0 only if they last saw a non-zero value.
            if (_holdProgress > 0f)
                RaiseHoldProgress(0f);
            else
                _holdProgress = 0f;
            
            if(_isDebugging)
                Debug.Log("OnHoldEnd");

            OnHoldEnd?.Invoke();
            _onHoldEnd?.Invoke();
        }

        /// <summary>
        /// Raises the interaction event directly, bypassing mode and cooldown logic.
        /// </summary>
        public void RaiseInteracted(IGameEntity interactor)
        {
            if(_isDebugging)
                Debug.Log("OnInteracted");
            
            OnInteracted?.Invoke(interactor);
            _onInteracted?.Invoke(interactor);
        }

        public void Tick(IGameEntity entity, float deltaTime)
        {
            // Detect mode change
            var currentMode = Mode;
            // Catches a change of effective mode between Interact calls, such as a replaced
            // settings object, so a hold begun under the old mode ends.
            if (_hasLastMode && _lastMode != currentMode)
            {
                ResetInteraction();
                _lastMode = currentMode;
            }

            // No active hold to update
            if (_holdStartTime < 0f)
                return;

            // Hold was cancelled (no Interact() for this frame)
            if (Time.frameCount - _lastInteractFrame > 1)
            {
                // A gap of exactly one frame is tolerated, so a Tick that runs before this frame's
                // Interact does not cancel the hold.
                ResetInteraction();
                return;
            }

            // Update visual progress only.
            UpdateHoldProgress();
        }

    }
}
