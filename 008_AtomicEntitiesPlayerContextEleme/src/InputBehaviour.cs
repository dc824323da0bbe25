/*
 * Bridges the player context to the spawned game entity each frame. Init pulls the input, entity,
 * camera manager and two condition expressions from the context and hands the entity to the
 * assigned BaseInputBehaviour. Enable, Disable and Dispose gate the per-frame work through
 * _isEnabled and _hasBinding. Tick reads one input snapshot, caches a camera intent from it, picks
 * the aim or default camera view, builds a PlayerIntent with camera-relative movement and passes
 * it to the entity behaviour. LateTick then feeds the cached camera intent to the camera manager,
 * so Tick must run before LateTick in a frame.
 */
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using AtomicEntities.PlayerContext.Core;
using Solbetor.Core;
using Solbetor.ExtCamera;
using Solbetor.ExtInput;

namespace AtomicEntities.PlayerContext.Elements
{
    /// <summary>
    /// PlayerContext 에서 카메라정보 받아서 GameEntity 를 제어해주는 바인딩 클래수
    /// </summary>
    public sealed class InputBehaviour : IPlayerContextBehaviour,
                                         IPlayerContextInit,
                                         IPlayerContextEnable,
                                         IPlayerContextDisable,
                                         IPlayerContextDispose,
                                         IPlayerContextTick,
                                         IPlayerContextLateTick
    {
        private              YuInPlayerInput   _playerInput;
        private readonly     BaseInputBehaviour _gameEntityBehaviour;
        private              IGameEntity       _gameEntity;
        private              YuCaCameraManager _cameraManager;
        /// <summary>
        /// Written in Tick and read in LateTick and CanAim; reset to default on Disable.
        /// </summary>
        private              YuCaCameraIntent  _cacheCameraIntent;
        private              UnityEngine.Camera  _cameraMain;

        //──────────────────────────────────────────────

        private IExpression<bool>              _playerInputCondition;
        private IExpression<bool>              _cameraInputCondition;
        private bool                           _canPlayerInput;
        /// <summary>
        /// Pairs Init or Enable with a single Release in Disable, so repeated Disable calls release
        /// the entity behaviour only once.
        /// </summary>
        private bool                           _hasBinding;
        private bool                           _isEnabled;

        //──────────────────────────────────────────────

        public InputBehaviour (BaseInputBehaviour gameEntityBehaviour)
        {
            _gameEntityBehaviour = gameEntityBehaviour;
        }

        //──────────────────────────────────────────────

        public void Init(IPlayerContext context)
        {
            _cameraMain = UnityEngine.Camera.main;
            _playerInput        = context.GetPlayerInput();
            _gameEntity         = context.GetGameEntity();
            _cameraManager      = context.GetCameraManager();
            _playerInputCondition = context.GetPlayerInputCondition();
            _cameraInputCondition = context.GetCameraInputCondition();
            // Sets the camera's tracking target parent to the entity's transform, so the game
            // entity and camera manager must already be in the context when Init runs.
            _cameraManager.SetTrackingTargetParent(_gameEntity.GetTransform());
            _gameEntityBehaviour?.Init(_gameEntity);
            _hasBinding = true;
        }

        public void Enable(IPlayerContext context)
        {
            // Repeated Enable calls are ignored, so the entity behaviour's Enable runs once per
            // enabled period.
            if (_isEnabled)
            {
                return;
            }

            _gameEntityBehaviour?.Enable(_gameEntity);
            _hasBinding = true;
            _isEnabled = true;
        }

        public void Disable(IPlayerContext context)
        {
            _isEnabled = false;
            _canPlayerInput = false;
            _cacheCameraIntent = default;

            if (!_hasBinding)
            {
                return;
            }

            _hasBinding = false;
            _gameEntityBehaviour?.Release(_gameEntity);
        }

        public void Dispose(IPlayerContext context)
        {
            Disable(context);

            _playerInput          = null;
            _gameEntity           = null;
            _cameraManager        = null;
            _cameraMain           = null;
            _playerInputCondition = null;
            _cameraInputCondition = null;
        }

        public void Tick(IPlayerContext context, float deltaTime)
        {
            if (!_isEnabled)
            {
                return;
            }

            // This condition is an AND expression that other behaviours add to;
            // MountableProcessBehaviour's gate makes it false during a mount transition and while
            // mounted.
            _canPlayerInput = _playerInputCondition.Invoke();

            var inputSnapshot = _playerInput.GetInputSnapshot();
            _cacheCameraIntent = new YuCaCameraIntent
            {
                LookVector = inputSnapshot.LookVector,
                ZoomAxis   = inputSnapshot.ZoomAxis,
                IsAimHold  = inputSnapshot.IsAimCameraHold,
            };

            if (_canPlayerInput)
            {
                // CanAim reads _cacheCameraIntent, so the intent must be refreshed above first.
                _cameraManager.CameraSwitchViewAimDefault(CanAim());
            }

            var up               = _gameEntity.GetTransform().up;
            var cameraIsFreeView = _cameraManager.CameraView == YuCaCameraView.FreeView;
            // A FreeView camera gives LookUp rotation; every other view gives LookForward.
            var rotationMode     = cameraIsFreeView
                ? YuCoRotationMode.LookUp
                : YuCoRotationMode.LookForward;

            // With input blocked, the entity still gets a snapshot carrying InteractDown alone, so
            // interaction keeps working while all other input is withheld.
            var playerIntent = new PlayerIntent
            {
                Input = _canPlayerInput
                    ? inputSnapshot
                    : new YuInInputSnapshotBuilder
                    {
                        InteractDown = inputSnapshot.InteractDown
                    }.Build()
            };

            if (_playerInputCondition.Invoke())
            {
                playerIntent.MoveDirection = _cameraMain.ExtCameraRelativeDirection3(inputSnapshot.MoveVector, up);
            }
            else
            {
                playerIntent.MoveDirection = UnityEngine.Vector3.zero;
            }

            // Rotation always follows the main camera's forward, even when movement is zeroed.
            playerIntent.RotateDirection = _cameraMain.ExtCameraForwardAsRotateDirection(up);
            playerIntent.RotationMode    = rotationMode;

            _gameEntityBehaviour?.Tick(deltaTime, _gameEntity, playerIntent);
        }

        public void LateTick(IPlayerContext context, float deltaTime)
        {
            if (!_isEnabled)
            {
                return;
            }

            // When the camera condition is false, the camera manager skips its update for this
            // frame.
            if (!_cameraInputCondition.Invoke())
            {
                return;
            }

            _cameraManager.LateTick(_cacheCameraIntent, deltaTime);
        }

        private bool CanAim()
        {
            // Returns false when no entity behaviour is assigned.
            if (!_gameEntityBehaviour)
            {
                return false;
            }

            return _canPlayerInput 
                   && _gameEntityBehaviour.CanAim()
                   && _cacheCameraIntent.IsAimHold;
        }
    }
}
