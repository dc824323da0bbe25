/*
 * Drives the ScenePlayerContext on the same GameObject through install, init, enable, per-frame
 * ticks and teardown. It forwards view, movement and focus calls to the
 * DebugPlayerContextBehaviour found after install. Initialize must run before ActivateLocalView;
 * Release, also run on destroy, undoes it and tolerates partial setup.
 */
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.PlayerContext.Core;
using UnityEngine;

namespace Solbetor.GNO.DebugRuntime
{
    /// <summary>
    /// Authors and lifecycle wrapper for the local GNO Debug player context.
    /// </summary>
    [RequireComponent(typeof(ScenePlayerContext),
        typeof(DebugPlayerContextInstaller))]
    public sealed class DebugPlayerContext : MonoBehaviour
    {
        private ScenePlayerContext _context;
        private DebugPlayerContextBehaviour behaviour;
        public DebugPlayerContextSettings Settings =>
            GetComponent<DebugPlayerContextInstaller>().Settings;
        public IPlayerContext Context => GetComponent<ScenePlayerContext>();

        /// <summary>
        /// These read from the behaviour and give null, false or zero before Initialize or after
        /// Release.
        /// </summary>
        public IGameEntity GameEntity => behaviour?.GameEntity;
        public GameObject Character => behaviour?.Character;
        public DebugCharacterMovement Movement => behaviour?.Movement;
        internal bool IsInitialized => behaviour?.IsInitialized ?? false;

        /// <summary>
        /// Order matters: Install makes the behaviour available, Init comes before
        /// behaviour.Initialize, and Enable runs only while the component is active, otherwise
        /// OnEnable does it later. Any failure releases what was set up and rethrows.
        /// </summary>
        internal void Initialize(string characterId)
        {
            try
            {
                if (_context == null)
                    _context = GetComponent<ScenePlayerContext>();
                _context.Install();
                behaviour = _context.GetBehaviour<DebugPlayerContextBehaviour>();
                if (behaviour == null)
                    throw new System.InvalidOperationException(
                        "Install DebugPlayerContextInstaller on the ScenePlayerContext.");
                _context.Init();
                behaviour.Initialize(characterId);
                if (isActiveAndEnabled)
                    _context.Enable();
            }
            catch
            {
                Release();
                throw;
            }
        }

        internal void ActivateLocalView(bool localSimulation)
        {
            if (!IsInitialized)
                throw new System.InvalidOperationException(
                    "Initialize the Debug PlayerContext before activating its view.");
            behaviour.ActivateLocalView(localSimulation);
        }

        internal void DeactivateLocalView() => behaviour?.DeactivateLocalView();
        internal Vector2 ReadMovement() => behaviour?.ReadMovement() ?? Vector2.zero;
        internal void Move(Vector2 input, float seconds) => behaviour?.Move(input, seconds);

        /// <summary>
        /// Clears behaviour first so the accessors go inert even if teardown throws; each step logs
        /// its own exception so Dispose and Uninstall still run.
        /// </summary>
        internal void Release()
        {
            var current = behaviour;
            behaviour = null;
            try
            {
                current?.Release();
            }
            catch (System.Exception exception)
            {
                Debug.LogException(exception, this);
            }
            if (_context != null)
            {
                try
                {
                    _context.Dispose();
                }
                catch (System.Exception exception)
                {
                    Debug.LogException(exception, this);
                }
                try
                {
                    _context.Uninstall();
                }
                catch (System.Exception exception)
                {
                    Debug.LogException(exception, this);
                }
            }
        }

        /// <summary>
        /// Ticking starts once Initialize has fetched the context.
        /// </summary>
        void Update()
        {
            if (_context != null)
                _context.Tick(Time.deltaTime);
        }

        void LateUpdate()
        {
            if (_context != null)
                _context.LateTick(Time.deltaTime);
        }

        void OnApplicationFocus(bool focus)
        {
            behaviour?.SetFocus(focus);
        }

        /// <summary>
        /// Re-enables only an initialized context, so enabling before Initialize does nothing.
        /// </summary>
        void OnEnable()
        {
            if (_context != null && IsInitialized)
                _context.Enable();
        }

        void OnDisable()
        {
            if (_context != null)
                _context.Disable();
        }

        void OnDestroy() => Release();
    }
}
