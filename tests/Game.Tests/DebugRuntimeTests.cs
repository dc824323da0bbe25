/*
 * Exercises the debug main menu and its networking through the host program. Screens are read from
 * log lines prefixed "[UI] " and driven with script lines such as click, type, key and wait.
 * Multiplayer tests start a second copy of the host program as a peer, write its script to
 * standard input and gather its output in _peerOut. Until runs frames here against a real-time
 * limit so that both processes progress. The constructor and Dispose remove leftover menus and
 * network managers, and Dispose also stops the peer and restores input and cursor, so each test
 * starts from the same state.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Host;
using Solbetor.ExtCamera;
using Solbetor.GNO.DebugRuntime;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The debug front end (004). Network tests use 127.0.0.1 only; a peer is the host program in a second process.</summary>
    public class DebugRuntimeTests : IDisposable
    {
        /// <summary>
        /// Created with the test instance, so it records from before the first frame. Dispose
        /// disposes it last, after the rest of teardown.
        /// </summary>
        private readonly LogCapture _log = new LogCapture();
        private Process _peer;
        private readonly StringBuilder _peerOut = new StringBuilder();

        /// <summary>
        /// xUnit builds a new instance for each test, so Clear runs before every test.
        /// </summary>
        public DebugRuntimeTests() => Clear();

        /// <summary>Menus and network managers outlive scene loads: each test starts without them.</summary>
        private static void Clear()
        {
            // Inactive objects are included so a hidden menu is removed too. DestroyImmediate
            // removes them before the test's first frame.
            foreach (var menu in UnityEngine.Object.FindObjectsByType<DebugMainMenu>(FindObjectsInactive.Include, FindObjectsSortMode.None))
                UnityEngine.Object.DestroyImmediate(menu.gameObject);
            foreach (var network in UnityEngine.Object.FindObjectsByType<NetworkManager>(FindObjectsInactive.Include, FindObjectsSortMode.None))
                UnityEngine.Object.DestroyImmediate(network.gameObject);
        }

        public void Dispose()
        {
            // The peer is killed only if it still runs, and teardown waits at most 5000 ms for it
            // to exit.
            if (_peer != null && !_peer.HasExited) _peer.Kill();
            _peer?.WaitForExit(5000);
            _peer?.Dispose();
            Clear();
            // A test may leave the cursor captured or another input map active; these lines put
            // back the player map and a free, visible cursor.
            Solbetor.ExtInput.YuInInput.PlayerDefault.SwitchMapToPlayer();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            _log.Dispose();
        }

        /// <summary>Runs frames until the condition holds, for at most the given real seconds.</summary>
        private void Until(Func<bool> condition, double seconds = 15)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                // When the real-time limit passes (15 s unless given), the assertion fails with
                // the peer's output and the last 30 log lines.
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out; peer said:\n" + _peerOut + "\nlog:\n" + string.Join("\n", _log.Lines.TakeLast(30)));
                EngineLoop.Frame();
                // The 2 ms sleep between frames gives real time to the peer and the network
                // transport.
                System.Threading.Thread.Sleep(2);
            }
        }

        /// <summary>
        /// Matches a whole line, so "[Connect]" finds the button line and not text that merely
        /// contains it.
        /// </summary>
        private bool Shown(string text) => _log.Lines.Contains("[UI] " + text);

        /// <summary>Starts the host program as a peer on the debug menu, fed these input lines.</summary>
        private void Peer(params string[] lines)
        {
            // Runs the host assembly through dotnet with the debug menu scene as its argument. The
            // path is quoted so it survives spaces.
            var start = new ProcessStartInfo("dotnet", $"\"{typeof(Host.Program).Assembly.Location}\" Noname_MainMenu_Debug")
            { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            _peer = Process.Start(start);
            // Output arrives on another thread, so the lock guards _peerOut, which PeerSaid and
            // the timeout message also read.
            _peer.OutputDataReceived += (_, e) => { lock (_peerOut) _peerOut.AppendLine(e.Data); };
            _peer.BeginOutputReadLine();
            // The whole script is written at once; the peer's own wait and sleep lines set its
            // pace.
            foreach (var line in lines) _peer.StandardInput.WriteLine(line);
            _peer.StandardInput.Flush();
        }

        private bool PeerSaid(string text) { lock (_peerOut) return _peerOut.ToString().Contains(text); }

        /// <summary>
        /// Counts every spawned NetworkObject; these tests treat each one as a player.
        /// </summary>
        private static NetworkObject[] Players() => UnityEngine.Object.FindObjectsByType<NetworkObject>(FindObjectsSortMode.None).Where(o => o.IsSpawned).ToArray();

        /// <summary>This process joins a LAN host run by the peer: browse, connect, wait for the peer to start the game.</summary>
        private void JoinPeerHost(params string[] peerLater)
        {
            // The peer hosts, waits 240 frames so this process can connect, then starts the game.
            // peerLater replaces the default tail of wait 3600, which keeps the peer running.
            Peer(new[] { "click Multiplayer", "click Host", "click Start Host", "wait 240", "click Start Game" }.Concat(peerLater.Length > 0 ? peerLater : new[] { "wait 3600" }).ToArray());
            Run.Host("Noname_MainMenu_Debug", 1);
            Run.Lines("click Multiplayer", "click Client");
            Until(() => Shown("[Connect]"));
            Assert.Contains(_log.Lines, l => l.StartsWith("[UI] 127.0.0.1:47778   Noname_Level_Debug   1/16   Lobby"));
            Run.Lines("click Connect");
            Until(() => Shown("Waiting for Host…") && Shown("Players 2/16"));
            // The level load and spawn of this client's player get 20 s.
            Until(() => NetworkManager.Singleton.LocalClient.PlayerObject != null && Shown("Noname_Level_Debug   2/16"), 20);
        }

        [Fact]
        public void MenuShowsScreensAndChecksConfiguration()
        {
            // The title screen shows exactly the title and three buttons.
            Run.Host("Noname_MainMenu_Debug", 2, "wait 1");
            Assert.Equal(new[] { "[UI] Noname", "[UI] [Single Player]", "[UI] [Multiplayer]", "[UI] [Exit]" }, _log.Lines.Where(l => l.StartsWith("[UI]")));
            // 999 is outside the 2–16 limit, so Start Host shows the error and no NetworkManager
            // is created.
            Run.Lines("click Multiplayer", "click Character · Capsule", "click Host", "type 999", "click Start Host");
            Assert.True(Shown("[Character · Cube]") && Shown("Max Players (2–16)") && Shown("Enter a player limit from 2 to 16."));
            Assert.Null(NetworkManager.Singleton);

            // A level missing from the build, then missing prefabs: play is refused with the reason shown.
            var menu = UnityEngine.Object.FindFirstObjectByType<DebugMainMenu>();
            // The prefab references are read from the built menu before it is destroyed, so the
            // missing-level case can keep them.
            var (local, network) = (menu.Get("localPlayerPrefab"), menu.Get("networkPlayerPrefab"));
            // First case: a level that is not in the build. Second case: a known level with no
            // prefabs. Each must disable Single Player and show its reason.
            foreach (var (level, prefabs, expected) in new[] { ("Nowhere", true, "Debug level 'Nowhere' is not in the build. Check the Debug Build Profile."),
                ("Noname_Level_Debug", false, "Debug PlayerContext prefab references are missing.") })
            {
                UnityEngine.Object.DestroyImmediate(menu.gameObject);
                var go = new GameObject("Debug Main Menu");
                // The object stays inactive while Set fills the fields, so the menu's Awake and
                // OnEnable see them only on activation.
                go.SetActive(false);
                menu = go.AddComponent<DebugMainMenu>().Set("_levels", new[] { level })
                    .Set("localPlayerPrefab", prefabs ? local : null).Set("networkPlayerPrefab", prefabs ? network : null);
                go.SetActive(true);
                Run.Frames(1);
                Assert.True(Shown(expected) && Shown("[Single Player] (disabled)"), expected);
            }
        }

        [Fact]
        public void SinglePlayerLoadsLevelSpawnsMovesCapturesCursorAndReturnsToMenu()
        {
            Run.Host("Noname_MainMenu_Debug", 1);
            Run.Lines("click Single Player", "click Noname_Level_Debug");
            Run.Frames(150);
            var player = UnityEngine.Object.FindFirstObjectByType<DebugPlayerContext>();
            Assert.Equal("Noname_Level_Debug", SceneManager.GetActiveScene().name);
            // Single player spawns at (-3, 0, 0), and the character stands 1 above the context.
            Assert.Equal(new Vector3(-3f, 0f, 0f), player.transform.position);
            Assert.Equal(new Vector3(-3f, 1f, 0f), player.Character.transform.position);
            Assert.NotNull(player.GetComponentInChildren<YuCaCameraManager>());
            Assert.True(Shown("Noname_Level_Debug") && Shown("[Main Menu]"));
            Assert.True(Cursor.lockState == CursorLockMode.Locked && !Cursor.visible);

            // Holding w for 1 + 59 frames moves the player about 5 along z.
            Run.Lines("key w down", "wait 59", "key w up");
            Assert.InRange(player.transform.position.z, 4.8f, 5.2f);

            // Pause frees the cursor and stops movement; a click in the game view captures again.
            Run.Lines("key escape down", "key escape up", "key w down", "wait 30", "key w up");
            // While paused, holding w for 30 frames keeps z below 5.2, and the cursor is free.
            Assert.True(Cursor.visible && player.transform.position.z < 5.2f);
            // A press inside the game view captures the cursor again.
            Run.Lines("press 900 500", "release");
            Assert.True(Cursor.lockState == CursorLockMode.Locked && !Cursor.visible);

            Run.Lines("click Main Menu");
            Run.Frames(3);
            Assert.Equal("Noname_MainMenu_Debug", SceneManager.GetActiveScene().name);
            Assert.True(player == null && Cursor.visible);
            // Back on the main menu, the last UI line is the Exit button.
            Assert.Equal("[UI] [Exit]", _log.Lines.Last());
        }

        [Fact]
        public void HostingRunsLobbyApprovesStartsAndSpawnsBySlot()
        {
            Run.Host("Noname_MainMenu_Debug", 1);
            Run.Lines("click Multiplayer", "click Host", "click Start Host");
            Assert.True(Shown("Host Lobby") && Shown("127.0.0.1:47778") && Shown("Players 1/16") && Shown("[Start Game]"));
            Peer("click Multiplayer", "click Client", "sleep 1500", "wait 1", "click Connect", "wait 3600");
            Until(() => Shown("Players 2/16") && Shown("Host     ·     Client 1"));
            // The Start Game button first shows as disabled; this waits until the last line is no
            // longer disabled and the plain button line exists.
            Until(() => !_log.Lines.Last().Contains("(disabled)") && _log.Lines.Contains("[UI] [Start Game]"));
            Run.Lines("click Start Game");
            Until(() => Players().Length == 2);
            // Players are spawned by slot: owner 0 at x -3 and owner 1 at x 3.
            Assert.Equal(new[] { (0ul, new Vector3(-3f, 0f, 0f)), (1ul, new Vector3(3f, 0f, 0f)) },
                Players().OrderBy(p => p.OwnerClientId).Select(p => (p.OwnerClientId, p.transform.position)));
            Assert.True(Shown("Noname_Level_Debug   2/16") && Shown("[Stop Host]"));
            // The peer showing Disconnect confirms that its client side also entered the game.
            Until(() => PeerSaid("[UI] [Disconnect]"));
        }

        [Fact]
        public void JoiningDiscoversConnectsGetsReadyAndMovesThroughTheHost()
        {
            JoinPeerHost();
            var own = Players().Single(p => p.OwnerClientId == NetworkManager.Singleton.LocalClientId);
            // This process joins second, so it is client 1 and takes the slot at x 3.
            Assert.Equal(1ul, own.OwnerClientId);
            Assert.Equal(new Vector3(3f, 0f, 0f), own.transform.position);
            Assert.StartsWith("Debug Capsule", own.GetComponent<DebugPlayerContext>().Character.name);
            Assert.True(Shown("Noname_Level_Debug   2/16") && Cursor.lockState == CursorLockMode.Locked);

            Run.Lines("key w down");
            // Movement goes through the host, so the test waits for the replicated position to
            // pass z 2 instead of counting frames.
            Until(() => own.transform.position.z > 2f);
            Run.Lines("key w up");
            var at = own.transform.position.z;
            Run.Frames(60);
            // After the key is released, the player may move at most 1.3 further in 60 frames, and
            // x stays at 3.
            Assert.InRange(own.transform.position.z - at, 0f, 1.3f);
            Assert.Equal(3f, own.transform.position.x, 3);
        }

        [Fact]
        public void HostLeavingReturnsClientToMultiplayerAndTearsDown()
        {
            // The peer stops hosting 480 frames after starting the game.
            JoinPeerHost("wait 480", "click Stop Host", "wait 600");
            Until(() => Shown("Host disconnected."), 20);
            Run.Frames(5);
            Assert.Equal("Noname_MainMenu_Debug", SceneManager.GetActiveScene().name);
            // Losing the host tears everything down: no NetworkManager, no spawned objects, and
            // the multiplayer screen is back.
            Assert.True(NetworkManager.Singleton == null && Players().Length == 0 && Shown("Multiplayer"));
        }

        /// <summary>Connects a bare client with this join request; returns the host's reason, or "" once admitted.</summary>
        private string Join(string sessionId, string characterId)
        {
            var go = new GameObject("Raw Client");
            // A client outside the menu. Clear destroys it at teardown, since Clear removes every
            // NetworkManager.
            var client = go.AddComponent<NetworkManager>();
            var transport = go.AddComponent<UnityTransport>();
            transport.SetConnectionData(true, "127.0.0.1", 47778, null);
            // The connection payload is the JSON join request of session id and character id that
            // host approval checks.
            client.NetworkConfig = new NetworkConfig { NetworkTransport = transport, ConnectionData = Encoding.UTF8.GetBytes($"{{\"sessionId\":\"{sessionId}\",\"characterId\":\"{characterId}\"}}") };
            Assert.True(client.StartClient());
            // Waits until the client stops listening (refused) or has a nonzero id; id 0 belongs
            // to the host, so a nonzero id means it was admitted.
            Until(() => !client.IsListening || client.LocalClientId != 0);
            // An admitted client returns an empty reason.
            return client.DisconnectReason;
        }

        [Fact]
        public void ApprovalRejectsStaleSessionUnknownCharacterAndFullSession()
        {
            Run.Host("Noname_MainMenu_Debug", 1);
            // type 2 limits the session to two players.
            Run.Lines("click Multiplayer", "click Host", "type 2", "click Start Host");
            var session = UnityEngine.Object.FindFirstObjectByType<DebugMainMenu>().Get("_session");
            // Reads the live session's id through reflection, so the join requests can carry the
            // current id.
            var info = session.GetType().GetProperty("Info").GetValue(session);
            var id = (string)info.GetType().GetField("id").GetValue(info);
            // The cases run in order: a stale id, an unknown character, a valid cube join, then a
            // join once the host and the cube client fill both places.
            Assert.Equal("Session changed. Search again.", Join("0123", "capsule"));
            Assert.Equal("Invalid Debug character selection or incompatible client.", Join(id, "dragon"));
            Assert.Equal("", Join(id, "cube"));
            Until(() => Shown("Players 2/2"));
            // Host plus the cube client make 2/2, so the next join is refused as full.
            Assert.Equal("Session Full", Join(id, "capsule"));
        }
    }
}
