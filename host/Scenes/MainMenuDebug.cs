// The debug menu of 004 (Noname_MainMenu_Debug): DebugMainMenu listing Noname_Level_Debug, with its local and network player-context prefabs on one settings asset.
using AtomicEntities.GameEntity.Core;
using AtomicEntities.PlayerContext.Core;
using Solbetor.ExtCamera;
using Solbetor.GNO.DebugRuntime;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        private static DebugPlayerContext s_debugLocalPlayer;
        private static NetworkObject s_debugNetworkPlayer;

        /// <summary>
        /// The menu object; the prefabs are made once (assets outlive scenes): characters "capsule"
        /// (the default) and "cube", moving at 5 m/s, and a camera rig with its tracking root.
        /// </summary>
        private static void BuildMainMenuDebug()
        {
            if (s_debugLocalPlayer == null)
            {
                var settings = ScriptableObject.CreateInstance<DebugPlayerContextSettings>();
                settings.name = "NonameDebugSettings";
                settings.Set("characters", new[] { DebugCharacter("capsule", "Capsule", 1f), DebugCharacter("cube", "Cube", 0.5f) });
                var rig = EngineLoop.CreatePrefab("Debug Camera Rig").AddComponent<YuCaCameraManager>();
                var root = new GameObject("TrackingTargetRoot");
                root.transform.SetParent(rig.transform, false);
                root.AddComponent<YuCaTrackingTargetRoot>();
                s_debugLocalPlayer = DebugPlayerPrefab("Debug PlayerContext", settings, rig).GetComponent<DebugPlayerContext>();
                var network = DebugPlayerPrefab("Debug PlayerContext NGO", settings, rig);
                s_debugNetworkPlayer = network.AddComponent<NetworkObject>();
                network.AddComponent<DebugPlayerContextNgo>();
                network.AddComponent<NetworkTransform>();
            }
            new GameObject("Debug Main Menu").AddComponent<DebugMainMenu>()
                .Set("_levels", new[] { "Noname_Level_Debug" })
                .Set("localPlayerPrefab", s_debugLocalPlayer)
                .Set("networkPlayerPrefab", s_debugNetworkPlayer);
        }

        private static DebugPlayerContextSettings.CharacterEntry DebugCharacter(string id, string displayName, float height)
        {
            var prefab = EngineLoop.CreatePrefab("Debug " + displayName);
            prefab.AddComponent<SceneGameEntity>();
            prefab.AddComponent<DebugCharacterMovementInstaller>();
            return new DebugPlayerContextSettings.CharacterEntry().Set("id", id).Set("displayName", displayName)
                .Set("prefab", prefab).Set("localOffset", new Vector3(0f, height, 0f));
        }

        private static GameObject DebugPlayerPrefab(string name, DebugPlayerContextSettings settings, YuCaCameraManager rig)
        {
            var prefab = EngineLoop.CreatePrefab(name);
            // DebugPlayerContext ticks its context itself.
            prefab.AddComponent<ScenePlayerContext>().Set("_useUnityLifecycle", false);
            prefab.AddComponent<DebugPlayerContextInstaller>().Set("cameraPrefab", rig).Set("settings", settings);
            prefab.AddComponent<DebugPlayerContext>();
            return prefab;
        }
    }
}
