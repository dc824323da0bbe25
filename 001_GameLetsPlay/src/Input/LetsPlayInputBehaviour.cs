/*
 * Binds local player input to one game entity at a time. Init takes Player control of the entity
 * unless Player already holds it, remembers the previous source, sets jump, sprint and walk
 * capabilities, and caches the intent command and motor update that Tick uses. Tick forwards each
 * frame's PlayerIntent only while bound to that entity and owning control. Release undoes the
 * binding: it clears the motor's movement intent, hands control back to the previous source and
 * releases an item picked up since binding.
 */
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using AtomicEntities.PlayerContext.Elements;
using Atomic.Elements;
using Solbetor.Core;
using Solbetor.Kinematic.Engine;
using UnityEngine;

namespace Game.LetsPlay.Input
{
    public sealed class LetsPlayInputBehaviour : BaseInputBehaviour
    {
        private IYuKiHumanMotorUpdate              _humanMotorUpdate;
        private ICommand<PlayerIntent, float>      _playerIntentCommand;
        private IGameEntity                        _boundEntity;
        private IControl                           _control;
        private ControlSource                      _previousControlSource;
        private bool                               _ownsControl;
        private Carrier                            _carrier;
        private ICarryable                         _initialCarriedItem;

        public override void Init(IGameEntity gameEntity)
        {
            // Re-initializing the same entity does nothing; a different entity first releases the
            // old binding, and Release ignores a null or unbound entity.
            if (ReferenceEquals(_boundEntity, gameEntity))
                return;

            Release(_boundEntity);
            _boundEntity = gameEntity;

            // Ownership defaults to true, so an entity without a control element is driven
            // directly.
            _ownsControl = true;
            if (gameEntity.HasControl())
            {
                _control = gameEntity.GetControl();
                _previousControlSource = _control.Source;
                // When Player already controls the entity, the release event is still watched but
                // the rest of setup is skipped, so Tick stays idle and Release gives nothing back.
                _ownsControl = _control.IsControlledBy(ControlSource.Player) == false;
                _control.OnReleasedControl += OnReleasedControl;
                if (_ownsControl)
                {
                    _control.AcquireControl(ControlSource.Player);
                }
                else
                {
                    return;
                }
            }

            if (gameEntity.HasCarrier() && gameEntity.GetCarrier() is Carrier carrier)
            {
                _carrier = carrier;
                // The item already carried at bind time is recorded, so Release only drops items
                // picked up later.
                _initialCarriedItem = carrier.CarriedItem;
                carrier.OnCarried += OnCarried;
            }

            if (gameEntity.HasMechanicFlags())
            {
                var capabilityFlag = YuCoCapabilityMechanicFlags.None;
                capabilityFlag = capabilityFlag.ExtAdd(YuCoCapabilityMechanicFlags.CanJump);
                capabilityFlag = capabilityFlag.ExtAdd(YuCoCapabilityMechanicFlags.CanSprint);
                capabilityFlag = capabilityFlag.ExtAdd(YuCoCapabilityMechanicFlags.CanWalk);
                gameEntity.GetMechanicFlags().CapabilityChange(capabilityFlag);
            }

            if (gameEntity.HasPlayerIntentCommand())
            {
                _playerIntentCommand = gameEntity.GetPlayerIntentCommand();
            }

            if (gameEntity.HasHumanMotorUpdate())
            {
                _humanMotorUpdate = gameEntity.GetHumanMotorUpdate();
            }
        }

        public override void Enable(IGameEntity gameEntity)
        {
            // Enable binds only when nothing is bound; it does not switch to a different entity.
            if (_boundEntity == null)
                Init(gameEntity);
        }

        public override void Release(IGameEntity gameEntity)
        {
            if (_boundEntity == null || ReferenceEquals(_boundEntity, gameEntity) == false)
                return;

            // Computed before the state is cleared: control is handed back only if this behaviour
            // took it and Player still holds it, or there is no control element.
            var releaseMovementControl = _ownsControl && (_control == null || _control.IsControlledBy(ControlSource.Player));
            _boundEntity = null;
            _ownsControl = false;
            if (_control != null)
            {
                _control.OnReleasedControl -= OnReleasedControl;
            }

            if (_carrier != null)
            {
                _carrier.OnCarried -= OnCarried;
                // An item is released only if the carried item changed since binding; a failed
                // TryRelease only logs a warning.
                if (releaseMovementControl && ReferenceEquals(_carrier.CarriedItem, _initialCarriedItem) == false && _carrier.TryRelease() == false)
                {
                    Debug.LogWarning("Local input could not release a custom carry binding.");
                }
            }

            if (releaseMovementControl)
            {
                // An empty intent stops the motor before control returns to the previous source.
                _humanMotorUpdate?.UpdateMovementIntent(new YuKiHumanMotorBehaviourIntent());
                _control?.AcquireControl(_previousControlSource);
            }

            _carrier = null;
            _initialCarriedItem = null;
            _control = null;
            _humanMotorUpdate = null;
            _playerIntentCommand = null;
        }

        private void OnReleasedControl(ControlSource source)
        {
            // When another source takes Player's control, ownership is dropped, so Tick stops and
            // Release will not restore the previous source.
            if (source == ControlSource.Player)
                _ownsControl = false;
        }

        private void OnCarried(bool isCarried)
        {
            // Once the initial item is put down, any later carry counts as new and is released by
            // Release.
            if (isCarried == false)
                _initialCarriedItem = null;
        }

        public override bool CanAim()
        {
            return true;
        }

        public override void Tick(float deltaTime, IGameEntity gameEntity, PlayerIntent playerIntent)
        {
            if (ReferenceEquals(_boundEntity, gameEntity) == false || _ownsControl == false)
                return;

            YuKiHumanMotorBehaviourIntent intent = new()
            {
                RotationMode = playerIntent.RotationMode,
                MoveDirection = playerIntent.MoveDirection,
                RotateDirection = playerIntent.RotateDirection,
                IsSprintHold = playerIntent.Input.SprintHold,
                IsWalkHold = playerIntent.Input.WalkHold,
                IsJumpDown = playerIntent.Input.JumpDown
            };

            // The command gets the raw intent before the motor gets the mapped movement intent.
            _playerIntentCommand?.Invoke(playerIntent, deltaTime);
            _humanMotorUpdate?.UpdateMovementIntent(intent);

            UpdateAim(gameEntity, playerIntent.Input.IsAimCameraHold);
        }

        private void UpdateAim(IGameEntity gameEntity, bool isAiming)
        {
            gameEntity.HasAim();
        }
    }
}
