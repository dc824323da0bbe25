// The game context of Noname_LetsPlay (003): the scene's root context with its services, the game flow and the spawn points; it spawns the player context at spawn point 0.
using System;
using AtomicEntities.GameContext.Core;
using AtomicEntities.GameContext.Elements;
using AtomicEntities.PlayerContext.Core;
using AudioEngine;
using Solbetor.Core;
using Solbetor.GameFlow;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Fills in the partial hook declared on Scenes by handing the build to
        /// LetsPlayGameContext.Build.
        /// </summary>
        static partial void BuildLetsPlayGameContext() => LetsPlayGameContext.Build();
    }

    internal static class LetsPlayGameContext
    {
        /// <summary>
        /// Keeps the last pause closure so a later Build can unregister it before registering a new
        /// one.
        /// </summary>
        private static Func<string, bool> s_pauseInput;

        /// <summary>
        /// The input line "pause" pauses play or resumes it, as the game's pause menu would.
        /// </summary>
        public static void Build()
        {
            var gameFlow = new GameObject("GameFlow").AddComponent<YuGfGameFlow>();
            gameFlow.OnGameFlow += (from, to) => Debug.Log($"Game flow {from} -> {to}");
            gameFlow.OnGamePlay += (from, to) => Debug.Log($"Game play {from} -> {to}");
            new GameObject("SceneManager").AddComponent<YuGfSceneManager>();
            var prefabPool = new GameObject("PrefabPool").AddComponent<YuGfPrefabPool>();
            var audioSystem = new GameObject("AudioSystem").AddComponent<AudioSystem>();
            // Each event's clip is 441000 stereo samples at 44100 Hz, that is 10 s, created as a
            // streamed clip and set to loop at volume 0.6.
            var bank = ScriptableObject.CreateInstance<AudioBank>().Set("_events", new[]
            {
                new AudioBank.AudioEvent { name = "LetsPlay.Music_GamePlay", clip = AudioClip.Create("music_gameplay", 441000, 2, 44100, true), volume = 0.6f, loop = true },
                new AudioBank.AudioEvent { name = "LetsPlay.Music_Menu", clip = AudioClip.Create("music_menu", 441000, 2, 44100, true), volume = 0.6f, loop = true },
            });

            // Spawn point 0 at (0, 0, -4) with yaw 0 faces +z; spawn point 1 at (4, 0, -4) with
            // yaw -90 faces -x.
            var spawnPoints = new GameObject("SpawnPoints");
            spawnPoints.AddComponent<YuCoSpawnPoints>().Set("_spawnPoints", new[]
            {
                SpawnPoint(spawnPoints, "SpawnPoint0", new Vector3(0f, 0f, -4f), 0f),
                SpawnPoint(spawnPoints, "SpawnPoint1", new Vector3(4f, 0f, -4f), -90f),
            });

            // The player-context prefab is filled by LetsPlayPlayer.Install before
            // SpawnPlayerContextInstaller is given it below.
            var playerContext = EngineLoop.CreatePrefab("PlayerContext").AddComponent<ScenePlayerContext>();
            LetsPlayPlayer.Install(playerContext.gameObject);

            // The installers are added in this order, with SceneGameContext added last.
            var context = new GameObject("GameContext");
            context.AddComponent<DiAudioSystemInstaller>().Set("_audioSystem", audioSystem).Set("_audioBanks", new[] { bank });
            context.AddComponent<DiPrefabPoolInstaller>().Set("_prefabPool", prefabPool);
            context.AddComponent<DiGameContextInstaller>();
            context.AddComponent<GameFlowInstaller>();
            context.AddComponent<SpawnPlayerContextInstaller>().Set("_prefabPlayerContext", playerContext);
            context.AddComponent<SceneGameContext>();

            EngineLoop.InputHandlers.Remove(s_pauseInput);
            s_pauseInput = line =>
            {
                // Only the exact line "pause" is taken.
                if (line != "pause") return false;
                // Paused goes to Playing and any other state goes to Paused; a destroyed game flow
                // leaves the line handled but unchanged.
                if (gameFlow)
                    gameFlow.GamePlay = gameFlow.GamePlay == YuGfGamePlayState.Paused ? YuGfGamePlayState.Playing : YuGfGamePlayState.Paused;
                return true;
            };
            EngineLoop.InputHandlers.Add(s_pauseInput);
        }

        /// <summary>
        /// The world pose is set after parenting, so the given position and yaw hold in world space
        /// whatever the parent's pose.
        /// </summary>
        private static Transform SpawnPoint(GameObject parent, string name, Vector3 position, float yaw)
        {
            var point = new GameObject(name).transform;
            point.SetParent(parent.transform, false);
            point.SetPositionAndRotation(position, Quaternion.Euler(0f, yaw, 0f));
            return point;
        }
    }
}
