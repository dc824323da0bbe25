/*
 * Runs the player's mount and dismount as timed transitions. A mountable command reaches
 * HandleCommand, which checks CanProcess and starts a transition through ProcessBegin. Tick counts
 * the duration down, and ProcessComplete then flips the occupant, moves the human motor to the
 * mount or dismount point, hands gravity to the mount's gravity manager or back, switches the
 * camera view and publishes a MountableProcess. _allowInput, added to the player input condition,
 * closes input from the start of a transition and keeps it closed while mounted. Release undoes
 * the registrations and any pending or finished mount.
 */
using System;
using UnityEngine;
using Atomic.Entities;
using Atomic.Elements;
using AtomicEntities.PlayerContext.Core;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using Solbetor.Kinematic.Engine;

namespace AtomicEntities.PlayerContext.Elements
{
    public sealed class MountableProcessBehaviour :
        IPlayerContextBehaviour,
        IPlayerContextInit,
        IPlayerContextEnable,
        IPlayerContextDisable,
        IPlayerContextDispose,
        IPlayerContextTick
    {
        private readonly Action<bool> _setMountedCameraView;
        /// <summary>
        /// Added to the player input AND expression on Enable; returning false blocks player input
        /// in InputBehaviour.
        /// </summary>
        private bool AllowInputCondition() { return _allowInput; }

        private IGameEntity _gameEntity;
        private IExpression<bool> _playerInputCondition;
        private ICommand<IMountable> _mountableCommand;
        private ICommand<IMountableProcess> _mountableProcessCommand;
        /// <summary>
        /// The mountable with a transition in progress; null when idle.
        /// </summary>
        private IMountable _tickMountable;
        private bool _enabled;

        /// <summary>
        /// Occupant recorded at ProcessBegin: null for a mount, this entity for a dismount. A
        /// different occupant at completion abandons the transition.
        /// </summary>
        private IGameEntity _transitionOccupant;
        private IMountable _mounted;
        private YuKiGravityManager _gravityManager;
        private YuKiHumanMotorBehaviour _gravityMotor;
        private float _timer;
        private bool _allowInput = true;

        public MountableProcessBehaviour(Action<bool> setMountedCameraView)
        {
            _setMountedCameraView = setMountedCameraView;
        }

        public void Init(IPlayerContext context)
        {
            _gameEntity = context.GetGameEntity();
            _playerInputCondition = context.GetPlayerInputCondition();
            _mountableCommand = context.GetMountableCommand();
            _mountableProcessCommand = context.GetMountableProcessCommand();
        }

        private bool CanProcess(IMountable mountable)
        {
            // Example: mounted on A, a command for B fails on _mounted. A command for A passes
            // only if A's occupant is this entity, and any command fails while a transition is
            // pending or A is transitioning.
            return mountable != null &&
                   _tickMountable == null &&
                   !mountable.IsTransitioning &&
                   (_mounted == null || _mounted == mountable) &&
                   (!mountable.IsOccupied || (_mounted == mountable && mountable.Occupant == _gameEntity));
        }

        private void HandleCommand(IMountable mountable)
        {
            if (!_enabled || !CanProcess(mountable))
                return;

            // CanProcess already guarantees that an occupied mountable is occupied by this entity,
            // so this branch is a dismount.
            if (mountable.IsOccupied)
            {
                ProcessDismount(mountable);
                return;
            }

            ProcessMount(mountable);
        }

        public void Enable(IPlayerContext context)
        {
            // The guard keeps the condition and handlers from being added twice.
            if (_enabled)
                return;

            _enabled = true;
            _playerInputCondition.Add(AllowInputCondition);
            _mountableCommand.AddAction(HandleCommand);
            _mountableCommand.AddCondition(CanProcess);
        }

        public void Disable(IPlayerContext context)
        {
            Release();
        }

        public void Dispose(IPlayerContext context)
        {
            Release();
            _gameEntity = null;
            _playerInputCondition = null;
            _mountableCommand = null;
            _mountableProcessCommand = null;
        }

        public void Release()
        {
            if (_enabled)
            {
                _enabled = false;
                _playerInputCondition.Remove(AllowInputCondition);
                _mountableCommand.RemoveAction(HandleCommand);
                _mountableCommand.RemoveCondition(CanProcess);
            }

            // remove tick
            {
                var mountable = _tickMountable;
                _tickMountable = null;
                // IsTransitioning is cleared only when the occupant is still the one recorded at
                // the start, so a mount whose occupant someone else changed is left alone.
                if (mountable != null && mountable.Occupant == _transitionOccupant)
                {
                    mountable.IsTransitioning = false;
                }
                _transitionOccupant = null;
                _timer = 0f;
            }
            // release the mount if this entity is its occupant
            {
                var occupied = _mounted;
                _mounted = null;
                // Occupant and camera view are reset only when this entity still occupies the
                // mount.
                var restored = occupied != null && occupied.Occupant == _gameEntity;
                if (restored)
                {
                    occupied.Occupant = null;
                }
                if (_gravityManager != null && _gravityMotor != null)
                {
                    _gravityManager.UnControlGravity(_gravityMotor);

                }
                _gravityManager = null;
                _gravityMotor = null;
                // Input reopens even when no transition or mount was active.
                _allowInput = true;
                if (restored)
                {
                    _setMountedCameraView?.Invoke(false);
                }
            }
        }

        public void Tick(IPlayerContext context, float deltaTime)
        {
            if (!_enabled)
                return;

            if (_tickMountable == null)
                return;

            // A transition cleared from outside by resetting IsTransitioning is abandoned, as in
            // ProcessComplete when the occupant changed.
            if(!_tickMountable.IsTransitioning)
            {
                _tickMountable = null;
                _transitionOccupant = null;
                _timer = 0f;
                // Input stays closed if the entity is still mounted.
                _allowInput = _mounted == null;
                return;
            }

            // Example: a MountDuration of 0.5 at deltaTime 0.02 completes on the 25th tick; a
            // duration of zero or less completes on the first.
            _timer -= deltaTime;
            if (_timer <= 0f)
            {
                _timer = 0f;
                ProcessComplete();
            }
        }

        private void ProcessMount(IMountable mountable)
        {
            if (!mountable.CanMount)
                return;
            ProcessBegin(mountable, mountable.MountDuration);
        }

        private void ProcessDismount(IMountable mountable)
        {
            if (!mountable.CanDismount)
                return;
            ProcessBegin(mountable, mountable.DismountDuration);
        }

        private void ProcessBegin(IMountable mountable, float duration)
        {
            Debug.Log("ProcessBegin");
            // Input closes as the transition starts; ProcessComplete or Tick reopens it only when
            // nothing is mounted.
            _allowInput = false;
            _tickMountable = mountable;
            _transitionOccupant = mountable.Occupant;
            _tickMountable.IsTransitioning = true;
            _timer = duration;
        }

        private void ProcessComplete()
        {
            if (_tickMountable.Occupant != _transitionOccupant)
            {
                _tickMountable = null;
                _transitionOccupant = null;
                _timer = 0f;
                _allowInput = _mounted == null;
                return;
            }
            Debug.Log("ProcessComplete");
            _tickMountable.IsTransitioning = false;
            // The occupant flips: an occupied mount is vacated and a free one takes this entity,
            // so IsOccupied below reflects the new state.
            _tickMountable.Occupant = _tickMountable.IsOccupied ? null : _gameEntity;
            
            // Input stays closed while mounted and reopens after a dismount.
            _allowInput = !_tickMountable.IsOccupied;
            
            var humanMotor = _gameEntity.GetHumanMotor();

            if (_tickMountable.IsOccupied)
            {
                // Gravity control is remembered only when the mount has a YuKiGravityManager, so
                // Release can hand it back.
                var gravityManager = _tickMountable.Target.GetComponent<YuKiGravityManager>();
                if(gravityManager)
                {
                    gravityManager.ControlGravity(humanMotor);
                    _gravityManager = gravityManager;
                    _gravityMotor = humanMotor;
                }
                _mounted = _tickMountable;
  
                humanMotor.Motor.SetTransformPositionAndRotation(
                    _tickMountable.MountPoint.position,
                    _tickMountable.MountPoint.rotation);

                _setMountedCameraView?.Invoke(true);
            }
            else
            {
                // The manager is looked up again from the target rather than taken from
                // _gravityManager, and the stored fields are cleared either way.
                var gravityManager = _tickMountable.Target.GetComponent<YuKiGravityManager>();
                if(gravityManager)
                {
                    gravityManager.UnControlGravity(humanMotor);
                }
                _mounted = null;
                _gravityManager = null;
                _gravityMotor = null;

                humanMotor.Motor.ForceUnGround();
                humanMotor.Motor.SetTransformPositionAndRotation(
                    _tickMountable.DismountPoint.position,
                    _tickMountable.DismountPoint.rotation);
                _setMountedCameraView?.Invoke(false);
            }

            // The completed process is passed on; handling it is left to the command registered in
            // the context.
            _mountableProcessCommand.Invoke(new MountableProcess(_tickMountable, _tickMountable.IsOccupied));
            // _timer is already zero from Tick, so clearing these two fields returns the behaviour
            // to idle.
            _tickMountable = null;
            _transitionOccupant = null;
        }
    }
}
