/*
 * Adds one debug player behaviour to each installed context. The behaviour gets this object's
 * transform as spawn parent, plus the serialized settings and camera prefab.
 */
using AtomicEntities.PlayerContext.Core;
using UnityEngine;
using Solbetor.ExtCamera;

namespace Solbetor.GNO.DebugRuntime
{
    public sealed class DebugPlayerContextInstaller : ScenePlayerContextInstaller
    {
        [SerializeField] private YuCaCameraManager cameraPrefab;
        [SerializeField] private DebugPlayerContextSettings settings;

        public DebugPlayerContextSettings Settings => settings;

        public override void Install(IPlayerContext context)
        {
            // Checked at install time, so invalid settings fail here rather than at character
            // selection.
            settings.Validate();
            context.AddBehaviour(new DebugPlayerContextBehaviour(
                context,
                transform,
                settings,
                cameraPrefab));
        }
    }
}
