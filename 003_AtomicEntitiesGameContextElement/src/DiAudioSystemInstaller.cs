/*
 * Scene installer that initializes the serialized audio system, loads the assigned audio banks
 * into it, and registers it with the default service locator.
 */
#region

using AtomicEntities.GameContext.Core;
using AudioEngine;
using UnityEngine;
using Solbetor.Core;

#endregion

namespace AtomicEntities.GameContext.Elements
{
    /// <summary>
    /// DI AudioSystem 인스톨러
    /// </summary>
    public sealed class DiAudioSystemInstaller : SceneGameContextInstaller
    {
        #region Fields

        [SerializeField] private AudioSystem _audioSystem;
        [SerializeField] private AudioBank[] _audioBanks;

        #endregion


        #region SceneGameContextInstaller Overrides

        public override void Install(IGameContext context)
        {
            // Initialize runs before LoadBanks and before registration, so the system is set up
            // before its banks load and before the locator can hand it out.
            this._audioSystem.Initialize();
            this._audioSystem.LoadBanks(this._audioBanks);
            YuCoServiceLocator.Default.Register(this._audioSystem);
        }

        #endregion
    }
}
