/*
 * Spawns a debug character under the owner transform and, on request, a local camera rig with
 * input and cursor handling, all driven by the player context's callbacks. Initialize must run
 * before ActivateLocalView. DeactivateLocalView undoes only the view, and Release undoes both.
 * Control counts as held while the player map runs with a hidden, locked cursor. Pause, focus loss
 * or Disable releases it, and a fresh click inside the screen that is not over UI takes it back in
 * LateTick. Tick builds the camera intent and, under local simulation, moves the character;
 * LateTick then passes that intent to the camera.
 */
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.PlayerContext.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Solbetor.Core;
using Solbetor.ExtCamera;
using Solbetor.ExtInput;

namespace Solbetor.GNO.DebugRuntime
{
    public sealed class DebugPlayerContextBehaviour :
        IPlayerContextBehaviour,
        IPlayerContextEnable,
        IPlayerContextDisable,
        IPlayerContextDispose,
        IPlayerContextTick,
        IPlayerContextLateTick
    {
        private readonly IPlayerContext _context;
        private readonly Transform _owner;
        private readonly YuCaCameraManager cameraPrefab;
        private readonly DebugPlayerContextSettings settings;
        private SceneGameEntity _characterEntity;
        private YuInPlayerInput _input;
        private YuCoCursor _cursor;
        private YuCaCameraManager _camera;
        private YuCaTrackingTargetRoot _trackingRoot;
        private Camera _mainCamera;
        private YuCaCameraIntent _cameraIntent;
        private bool _localSimulation;
        private string _characterId;
        /// <summary>
        /// Set only after the click button has been seen up while control is released. A press
        /// already held when control was lost therefore cannot take control back.
        /// </summary>
        private bool _hasFocus;
        private bool _canCaptureOnClick;
        /// <summary>
        /// This reads Unity's global Cursor state rather than the _cursor field, so the lock mode
        /// set elsewhere decides control as much as this class does.
        /// </summary>
        private bool HasControl
        {
            get
            {
                return ((IEnableSource)_context).Enabled
                    && _input != null
                    && _hasFocus
                    && Cursor.lockState == CursorLockMode.Locked
                    && !Cursor.visible;
            }
        }
        /// <summary>
        /// Holds the frame on which control was last released, or -1 before any release. LateTick
        /// ignores clicks on that frame, so the press that released control cannot capture it again
        /// at once.
        /// </summary>
        private int _releasedFrame = -1;

        internal DebugPlayerContextBehaviour(
            IPlayerContext context,
            Transform owner,
            DebugPlayerContextSettings settings,
            YuCaCameraManager cameraPrefab)
        {
            _context = context;
            _owner = owner;
            this.settings = settings;
            this.cameraPrefab = cameraPrefab;
        }

        public IGameEntity GameEntity => _characterEntity;
        public GameObject Character { get; private set; }
        public DebugCharacterMovement Movement { get; private set; }
        internal bool IsInitialized => Character != null && _characterEntity != null && Movement != null;

        /// <summary>
        /// A repeat call with the same id does nothing. A different id throws until Release has
        /// cleared the current character.
        /// </summary>
        internal void Initialize(string characterId)
        {
            if (IsInitialized)
            {
                if (_characterId != characterId)
                {
                    throw new System.InvalidOperationException("Release the Debug PlayerContext before selecting another character.");
                }
                return;
            }

            if (settings == null)
            {
                throw new System.InvalidOperationException($"{nameof(DebugPlayerContextSettings)} is missing on {_owner.name}.");
            }
            settings.Validate();
            var selectedCharacter = settings.GetCharacter(characterId);
            // Any failure while the character is being built releases the partial state before
            // rethrowing. IsInitialized is then false and a later call can retry.
            try
            {
                Character = YuCoDi.Instantiate(
                    selectedCharacter.Prefab,
                    _owner.position,
                    _owner.rotation,
                    _owner,
                    YuCoInstantiateMode.Runtime);
                // Set after parenting, so the offset is relative to the owner rather than to the
                // world.
                Character.transform.localPosition = selectedCharacter.LocalOffset;
                if (!Character.TryGetComponent(out _characterEntity))
                {
                    throw new System.InvalidOperationException(
                        $"Debug prefab '{selectedCharacter.Prefab.name}' has no {nameof(SceneGameEntity)}.");
                }

                // The steps run in a fixed order. Install comes first so the movement behaviour
                // exists, which lets Movement be configured before Init. Enable comes last.
                _characterEntity.Install();
                Movement = _characterEntity.GetBehaviour<DebugCharacterMovement>();
                if (Movement == null)
                {
                    throw new System.InvalidOperationException(
                        $"Debug prefab '{selectedCharacter.Prefab.name}' has no installed movement.");
                }
                Movement.Initialize(_owner, settings.MovementSpeed);
                _characterEntity.Init();
                // If the context is still disabled here, the Enable callback turns the entity on
                // later.
                if (((IEnableSource)_context).Enabled)
                {
                    _characterEntity.Enable();
                }
                // The id is recorded last, only after every earlier step has succeeded.
                _characterId = characterId;
            }
            catch
            {
                Release();
                throw;
            }
        }

        /// <summary>
        /// If a camera already exists, a second call returns without changing the local simulation
        /// flag.
        /// </summary>
        internal void ActivateLocalView(bool localSimulation)
        {
            if (!IsInitialized)
            {
                throw new System.InvalidOperationException(
                    "Initialize the Debug character before attaching Input and Camera.");
            }
            if (_camera != null)
            {
                return;
            }
            if (cameraPrefab == null)
            {
                throw new System.InvalidOperationException(
                    $"Debug camera rig prefab is missing on {_owner.name}.");
            }

            // DebugLevel.Get throws when the owner's scene has no debug level. It also checks that
            // the camera carries the MainCamera tag and a CinemachineBrain.
            _mainCamera = DebugLevel
                .Get(_owner.gameObject.scene.name)
                .MainCamera;
            if (_mainCamera == null)
            {
                throw new System.InvalidOperationException(
                    $"Debug Main Camera is missing in {_owner.gameObject.scene.name}.");
            }
            _localSimulation = localSimulation;
            try
            {
                // The rig is parented to the owner with worldPositionStays false, so it starts at
                // the owner's local origin.
                _camera = Object.Instantiate(
                    cameraPrefab,
                    _owner,
                    worldPositionStays: false);
                // The search includes inactive children, so it finds the tracking root even when
                // that object starts disabled.
                _trackingRoot = _camera
                    .GetComponentInChildren<YuCaTrackingTargetRoot>(true);
                YuCoDi.InjectInstantiated(_camera, YuCoInstantiateMode.Runtime);
                _camera.SetTrackingTargetParent(Character.transform);
                _input = YuInInput.PlayerDefault;
                _cursor = YuCoSingletonBase<YuCoCursor>.Instance;
                // Control starts captured only if the application has focus and the context is
                // enabled. Otherwise the UI map is active and the cursor is visible until a click.
                _hasFocus = Application.isFocused;
                if (_hasFocus && ((IEnableSource)_context).Enabled)
                {
                    CaptureControl();
                }
                else
                {
                    ReleaseControl();
                }
            }
            catch
            {
                // A partial setup is torn down before rethrowing, so _camera stays null and a
                // later call can retry.
                DeactivateLocalView();
                throw;
            }
        }

        /// <summary>
        /// All fields are cleared first, and only then do the cleanup steps run, each through
        /// TryCleanup. A failing step neither stops the others nor leaves stale references. With no
        /// active view, this only resets fields and the release frame.
        /// </summary>
        internal void DeactivateLocalView()
        {
            var input = _input;
            var cursor = _cursor;
            var camera = _camera;
            var trackingRoot = _trackingRoot;
            _camera = null;
            _trackingRoot = null;
            _mainCamera = null;
            _input = null;
            _cursor = null;
            _cameraIntent = default;
            _localSimulation = false;
            _canCaptureOnClick = false;
            _releasedFrame = Time.frameCount;
            // The cursor and UI map are restored only if input was attached, because the cursor
            // was set up in the same step.
            if (input != null)
            {
                if (cursor != null)
                {
                    TryCleanup(() =>
                    {
                        cursor.Visible = true;
                    });
                }
                TryCleanup(input.SwitchMapToUI);
            }
            if (trackingRoot != null)
            {
                TryCleanup(() =>
                {
                    Object.Destroy(trackingRoot.gameObject);
                });
            }
            if (camera != null)
            {
                // The object is deactivated first because Object.Destroy only takes effect at the
                // end of the frame. Deactivating stops the rig immediately.
                TryCleanup(() =>
                {
                    camera.gameObject.SetActive(false);
                });
                TryCleanup(() =>
                {
                    Object.Destroy(camera.gameObject);
                });
            }
        }

        /// <summary>
        /// References are cleared before the cleanup runs, and the view is torn down first. Dispose
        /// runs before Uninstall, which mirrors Install and then Init during setup.
        /// </summary>
        internal void Release()
        {
            var characterEntity = _characterEntity;
            var character = Character;
            _characterEntity = null;
            Character = null;
            Movement = null;
            _characterId = null;
            TryCleanup(DeactivateLocalView);
            if (characterEntity != null)
            {
                TryCleanup(characterEntity.Dispose);
                TryCleanup(characterEntity.Uninstall);
            }
            if (character != null)
            {
                TryCleanup(() =>
                {
                    character.SetActive(false);
                });
                TryCleanup(() =>
                {
                    Object.Destroy(character);
                });
            }
        }

        /// <summary>
        /// The exception is logged with the owner as its context and then swallowed, so teardown
        /// keeps going.
        /// </summary>
        private void TryCleanup(System.Action cleanup)
        {
            try
            {
                cleanup();
            }
            catch (System.Exception exception)
            {
                Debug.LogException(exception, _owner);
            }
        }

        /// <summary>
        /// The camera-relative direction is projected onto the ground plane and its length clamped
        /// to 1. A result of (3, 4) becomes (0.6, 0.8), while (0.3, 0.4) passes unchanged.
        /// </summary>
        internal Vector2 ReadMovement()
        {
            if (!HasControl || _mainCamera == null)
            {
                return Vector2.zero;
            }
            var direction = _mainCamera.ExtCameraRelativeDirection3(
                _input.MoveVector,
                Vector3.up);
            return Vector2.ClampMagnitude(
                new Vector2(direction.x, direction.z),
                1.0f);
        }

        /// <summary>
        /// Does nothing while the context is disabled or before a character is built.
        /// </summary>
        internal void Move(Vector2 input, float seconds)
        {
            if (((IEnableSource)_context).Enabled && IsInitialized)
            {
                Movement.Move(input, seconds);
            }
        }

        /// <summary>
        /// Pause always releases control. Release also happens when the player map is still on but
        /// HasControl is false, for example after the cursor was unlocked, which brings the map
        /// back in line.
        /// </summary>
        public void Tick(IPlayerContext context, float deltaTime)
        {
            if (_input == null)
            {
                return;
            }
            if (_input.IsPauseDown || (!HasControl && _input.IsPlayerInputEnabled))
            {
                ReleaseControl();
            }
            // Without control the intent is zero, so the camera receives no look, zoom or aim
            // input.
            _cameraIntent = HasControl
                ? new YuCaCameraIntent
                {
                    LookVector = _input.LookVector,
                    ZoomAxis = _input.ZoomAxis,
                    IsAimHold = _input.IsAimCameraHold
                }
                : default;
            // Without local simulation, nothing here moves the character. Move stays available to
            // other callers.
            if (_localSimulation && HasControl)
            {
                Move(ReadMovement(), deltaTime);
            }
        }

        public void LateTick(IPlayerContext context, float deltaTime)
        {
            if (_camera == null || _input == null)
            {
                return;
            }

            if (!HasControl && _hasFocus && _releasedFrame != Time.frameCount)
            {
                var click = _input.UI.Click;
                if (!click.IsPressed())
                {
                    _canCaptureOnClick = true;
                }

                if (_canCaptureOnClick && click.WasPressedThisFrame())
                {
                    _canCaptureOnClick = false;
                    var point = _input.UI.Point.ReadValue<Vector2>();
                    // Point is in screen pixels, so it is valid from 0 up to but not including
                    // Screen.width and Screen.height.
                    var insideScreen = point.x >= 0.0f
                        && point.y >= 0.0f
                        && point.x < Screen.width
                        && point.y < Screen.height;
                    // A click over a UI element does not capture control. If there is no
                    // EventSystem, any click inside the screen counts.
                    if (insideScreen
                        && (EventSystem.current == null
                            || !EventSystem.current.IsPointerOverGameObject()))
                    {
                        CaptureControl();
                    }
                }
            }

            // Runs on every late frame while a view exists, including while control is released,
            // with a zero intent.
            _camera.LateTick(_cameraIntent, deltaTime);
        }

        /// <summary>
        /// Only switches the map and hides the cursor. HasControl also needs Cursor.lockState to be
        /// Locked, which this method does not set.
        /// </summary>
        private void CaptureControl()
        {
            _input.SwitchMapToPlayer();
            _cursor.Visible = false;
        }

        /// <summary>
        /// Callers must have attached input, because the map switch reads _input without a null
        /// check.
        /// </summary>
        private void ReleaseControl()
        {
            if (_cursor != null)
            {
                _cursor.Visible = true;
            }
            _input.SwitchMapToUI();
            _cameraIntent = default;
            _canCaptureOnClick = false;
            _releasedFrame = Time.frameCount;
        }

        /// <summary>
        /// Losing focus releases control. Regaining focus does not capture it again; a click in
        /// LateTick is still needed.
        /// </summary>
        internal void SetFocus(bool hasFocus)
        {
            _hasFocus = hasFocus;
            if (!hasFocus && _input != null)
            {
                ReleaseControl();
            }
        }

        public void Enable(IPlayerContext context)
        {
            if (_characterEntity != null)
            {
                _characterEntity.Enable();
            }
        }

        /// <summary>
        /// Control is released before the entity is disabled, so input and cursor return to the UI
        /// state.
        /// </summary>
        public void Disable(IPlayerContext context)
        {
            if (_input != null)
            {
                ReleaseControl();
            }
            if (_characterEntity != null)
            {
                _characterEntity.Disable();
            }
        }

        /// <summary>
        /// Performs a full Release, so both the view and the character are torn down.
        /// </summary>
        public void Dispose(IPlayerContext context)
        {
            Release();
        }
    }
}
