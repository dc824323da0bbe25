/*
 * Tests the game context of Noname_LetsPlay: the boot flow and its timing, cursor and on-screen
 * controller visibility per play state, service registration, player spawning, and the instantiate
 * helper's modes and field injection. Each test boots the host and then inspects singletons and
 * the default service locator. Static state, namely the event bus subscription and
 * Application.isMobilePlatform, is put back in finally blocks so it cannot leak into other tests.
 */
using System.Linq;
using AtomicEntities.GameContext.Core;
using AtomicEntities.GameContext.Elements;
using AtomicEntities.PlayerContext.Core;
using AudioEngine;
using Host;
using Solbetor.Core;
using Solbetor.ExtInput;
using Solbetor.GameFlow;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class GameContextTests
    {
        /// <summary>
        /// The activeSelf of the input singleton's private _controller object stands for whether
        /// the on-screen controller is shown.
        /// </summary>
        private static bool ControllerShown() =>
            ((GameObject)YuCoSingletonBase<YuInInputGlobal>.Instance.Get("_controller")).activeSelf;

        [Fact]
        public void BootPublishesGameInitializedThenCompletesAfterTwoSecondFadeOut()
        {
            var initialized = 0;
            // A named local function allows the finally block to unsubscribe the same delegate
            // from the static bus.
            void OnInitialized() => initialized++;
            YuCoGameInitializedEventBus.OnEvent += OnInitialized;
            try
            {
                Run.Host("Noname_LetsPlay", 0);
                var flow = YuCoSingletonBase<YuGfGameFlow>.Instance;
                // With zero frames run, the flow is still None and nothing has been published.
                Assert.Equal((YuGfGameFlowState.None, 0), (flow.GameFlow, initialized));

                // The first frame enters Boot and publishes exactly once. Boot is still running at
                // frame 111 and has completed by frame 123, and the event is never published a
                // second time.
                Run.Frames(1);
                Assert.Equal((YuGfGameFlowState.Boot, 1), (flow.GameFlow, initialized));
                Run.Frames(110);
                Assert.Equal(YuGfGameFlowState.Boot, flow.GameFlow);
                Run.Frames(12);
                Assert.Equal((YuGfGameFlowState.BootCompleted, YuGfGamePlayState.Playing, 1), (flow.GameFlow, flow.GamePlay, initialized));
            }
            finally
            {
                YuCoGameInitializedEventBus.OnEvent -= OnInitialized;
            }
        }

        [Fact]
        public void PauseShowsCursorAndHidesControllerPlayingHidesCursorAndShowsController()
        {
            // Desktop mode is set before the boot. Before any frame the cursor and the controller
            // are both hidden.
            Application.isMobilePlatform = false;
            Run.Host("Noname_LetsPlay", 0);
            Assert.False(Cursor.visible);
            Assert.False(ControllerShown());

            // Once playing, the cursor is hidden and locked and the controller is shown. Each
            // pause input toggles between this state and an unlocked, visible cursor with the
            // controller hidden.
            Run.Frames(125);
            Assert.Equal((false, CursorLockMode.Locked, true), (Cursor.visible, Cursor.lockState, ControllerShown()));
            EngineLoop.Input("pause");
            Assert.Equal((true, CursorLockMode.None, false), (Cursor.visible, Cursor.lockState, ControllerShown()));
            EngineLoop.Input("pause");
            Assert.Equal((false, CursorLockMode.Locked, true), (Cursor.visible, Cursor.lockState, ControllerShown()));

            // On mobile the cursor stays shown on resume; the menu changes nothing.
            var flow = YuCoSingletonBase<YuGfGameFlow>.Instance;
            try
            {
                // On mobile, resuming from Paused keeps the cursor visible. Entering Menu changes
                // neither the cursor nor the controller.
                Application.isMobilePlatform = true;
                flow.GamePlay = YuGfGamePlayState.Paused;
                flow.GamePlay = YuGfGamePlayState.Playing;
                Assert.Equal((true, true), (Cursor.visible, ControllerShown()));

                flow.GamePlay = YuGfGamePlayState.Menu;
                Assert.Equal((true, true), (Cursor.visible, ControllerShown()));
            }
            finally
            {
                Application.isMobilePlatform = false;
            }
        }

        [Fact]
        public void ContextRegistersAudioSystemWithBanksPrefabPoolAndItself()
        {
            Run.Host("Noname_LetsPlay", 0);

            // Each registered service is the very instance that lives in the scene, and the
            // context registers itself as IGameContext.
            var audio = YuCoServiceLocator.Default.Get<AudioSystem>();
            Assert.Same(Object.FindFirstObjectByType<AudioSystem>(), audio);
            Assert.Same(Object.FindFirstObjectByType<YuGfPrefabPool>(), YuCoServiceLocator.Default.Get<YuGfPrefabPool>());
            Assert.Same(Object.FindFirstObjectByType<SceneGameContext>(), YuCoServiceLocator.Default.Get<IGameContext>());

            using var log = new LogCapture();
            // Playing by key logs the resolved clip, the origin position and the bank's 0.6
            // volume.
            new GameObject("Music").AddComponent<AudioEventPlayer>().PlayHandleByKey("LetsPlay.Music_GamePlay");
            Assert.Contains("Audio: music_gameplay at (0, 0, 0) volume 0.6", log.Lines);
        }

        [Fact]
        public void ContextSpawnsPlayerContextAtSpawnPointZero()
        {
            Run.Host("Noname_LetsPlay", 0);

            // Exactly one player context is spawned. It sits at spawn point zero, (0, 0, -4), at
            // the root of the active scene.
            var player = (ScenePlayerContext)Object.FindFirstObjectByType<SceneGameContext>().GetPlayerContext();
            Assert.Single(Object.FindObjectsByType<ScenePlayerContext>(FindObjectsSortMode.None));
            Assert.True(player.gameObject.activeInHierarchy);
            Assert.Null(player.transform.parent);
            Assert.Equal(new Vector3(0f, 0f, -4f), player.transform.position);
            Assert.Equal(SceneManager.GetActiveScene(), player.gameObject.scene);
        }

        [Fact]
        public void SpawnWithNoSpawnPointThrowsAndStoresNoPlayer()
        {
            SceneGameContext context = null;
            // The registered scene has a spawn points component with no points, and the installer
            // is given a bare player prefab.
            SceneManager.RegisterScene("GameContextTest_NoSpawnPoints", () =>
            {
                new GameObject("SpawnPoints").AddComponent<YuCoSpawnPoints>();
                var go = new GameObject("GameContext");
                go.AddComponent<SpawnPlayerContextInstaller>().Set("_prefabPlayerContext", EngineLoop.CreatePrefab("PlayerContext").AddComponent<ScenePlayerContext>());
                context = go.AddComponent<SceneGameContext>();
            });

            using var log = new LogCapture();
            Run.Host("GameContextTest_NoSpawnPoints", 1);

            // Host runs one frame. The failed index lookup is logged instead of thrown, and
            // neither a stored nor an instantiated player is left behind.
            Assert.Contains(log.Lines, l => l.StartsWith("Exception: System.ArgumentOutOfRangeException"));
            Assert.False(context.HasPlayerContext());
            Assert.Empty(Object.FindObjectsByType<ScenePlayerContext>(FindObjectsSortMode.None));
        }

        private sealed class ServiceUser : MonoBehaviour
        {
            /// <summary>
            /// Unset starts null and Kept is assigned on the prefab, so the test can tell injected
            /// fields from fields that were left alone.
            /// </summary>
            public AudioSystem Unset = null;
            public AudioSystem Kept;
        }

        [Fact]
        public void DiPlacesByModeAndInjectsOnlyUnsetServiceFields()
        {
            Run.Host("Noname_LetsPlay", 0);
            var kept = new GameObject("OwnAudio").AddComponent<AudioSystem>();
            var prefab = EngineLoop.CreatePrefab("User").AddComponent<ServiceUser>();
            prefab.Kept = kept;
            var at = new GameObject("At").transform;
            at.SetPositionAndRotation(new Vector3(1f, 2f, 3f), Quaternion.Euler(0f, 90f, 0f));

            // PARENT mode parents the instance to the transform. JustFromTransform copies its
            // position and rotation but leaves the instance at the root.
            var parented = YuCoDi.Instantiate(prefab, at, YuCoInstantiateMode.PARENT);
            var placed = YuCoDi.Instantiate(prefab, at, YuCoInstantiateMode.JustFromTransform);

            Assert.Same(at, parented.transform.parent);
            Assert.Null(placed.transform.parent);
            Assert.Equal(at.position, placed.transform.position);
            Assert.Equal(at.rotation.eulerAngles.y, placed.transform.rotation.eulerAngles.y, 3);
            Assert.Same(YuCoServiceLocator.Default.Get<AudioSystem>(), placed.Unset);
            Assert.Same(kept, placed.Kept);
        }
    }
}
