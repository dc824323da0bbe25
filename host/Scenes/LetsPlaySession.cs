// The floor-is-lava session of Noname_LetsPlay (001): the session context with its rule, a lava strip and a safe island west of the player's floor, two gems to collect, and the LetsPlay music.
using System;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using AtomicEntities.PlayerContext.Core;
using AtomicEntities.PlayerContext.Elements;
using AudioEngine;
using Atomic.Elements;
using Game.LetsPlay;
using Solbetor.Core;
using Solbetor.QuickOutline;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void BuildLetsPlaySession() => LetsPlaySession.Build();
    }

    internal static class LetsPlaySession
    {
        private static Func<string, bool> s_sessionInput;

        /// <summary>
        /// West of the player's floor (x below -6) lies a lava strip 2 m wide, then an island from
        /// x -8 to -14. Gems wait at (-3, 0.5, -6) and on the island at (-11, 0.5, -5). The input
        /// line "session start" brings the player into the session, which starts it;
        /// "session cancel" cancels it. Landing on lava sends the player back to spawn point 0.
        /// </summary>
        public static void Build()
        {
            var material = new Material(Shader.Find("Standard")) { name = "Ground" };
            Ground("LavaStrip", new Vector3(-7f, -0.5f, -5f), new Vector3(2f, 1f, 8f), SurfaceType.Lava, material);
            Ground("Island", new Vector3(-11f, -0.5f, -5f), new Vector3(6f, 1f, 8f), SurfaceType.Floor, material);
            Gem("Gem1", new Vector3(-3f, 0.5f, -6f));
            Gem("Gem2", new Vector3(-11f, 0.5f, -5f), body: true);

            var config = ScriptableObject.CreateInstance<FloorIsLavaSessionRuleConfig>()
                .Set("_lavaMaterial", new Material(Shader.Find("Lava")) { name = "Lava" }).Set("_layerForInteractable", 6);
            config.title = "floor_is_lava_title";
            config.task = "floor_is_lava_task";
            var session = new GameObject("PlaySession");
            session.AddComponent<PlaySessionInstaller>().Set("_ruleConfig", config);
            var context = session.AddComponent<PlaySessionSceneContext>();

            var music = new GameObject("LetsPlayMusic");
            music.AddComponent<LetsPlayAudioPlayer>().Set("_audioEventPlayer", music.AddComponent<AudioEventPlayer>().Set("_key", LetsPlayBankAPI.MusicGamePlayEvent));

            EngineLoop.InputHandlers.Remove(s_sessionInput);
            s_sessionInput = line =>
            {
                if (line == "session cancel")
                {
                    if (context) context.GetPlaySessionState().Value = PlaySessionState.Canceled;
                    return true;
                }
                if (line != "session start") return false;
                var playerContext = UnityEngine.Object.FindFirstObjectByType<ScenePlayerContext>();
                if (context && playerContext && playerContext.TryGetGameEntity(out var player))
                {
                    // The player's start point is where it spawned.
                    if (!player.HasTransformStartPoint())
                        player.AddTransformStartPoint(new ReactiveVariable<Transform>(YuCoSingletonBase<YuCoSpawnPoints>.Instance.SpawnPoints[0]));
                    context.GetPlayersInSession().Add(player);
                }
                return true;
            };
            EngineLoop.InputHandlers.Add(s_sessionInput);
        }

        private static void Ground(string name, Vector3 position, Vector3 size, SurfaceType type, Material material)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = size;
            go.AddComponent<MeshRenderer>().sharedMaterial = material;
            go.AddComponent<Surface>().Set("_type", type);
        }

        /// <summary>A gem to collect; with a body, it is a physics body (it falls onto the island) until the session turns collecting on.</summary>
        private static void Gem(string name, Vector3 position, bool body = false)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            var collider = go.AddComponent<SphereCollider>();
            collider.radius = 0.3f;
            go.AddComponent<YuQuOutline>();
            if (body) go.AddComponent<CollectRigidbodyZone>().Set("_collider", collider).Set("_rigidbody", go.GetComponent<Rigidbody>());
            else go.AddComponent<CollectZone>().Set("_collider", collider);
        }
    }
}
