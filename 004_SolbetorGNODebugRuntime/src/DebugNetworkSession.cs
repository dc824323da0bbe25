/*
 * Runs one LAN debug session over Netcode for GameObjects, as host or client, on a NetworkManager
 * it creates for itself. Start sets up Unity Transport with connection approval and sends the
 * session id and chosen character as the join payload; the host checks each joiner in Approve and
 * tracks it as a member. The host moves through Lobby, Loading and InGame: StartGame schedules a
 * network scene load, scene events and ready messages mark members synchronized and ready, and
 * Tick spawns player objects once they are ready. Clients follow the host's status messages, and
 * Tick must run every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Unity.Collections;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Solbetor.GNO.DebugRuntime
{
    internal sealed class DebugNetworkSession
    {
        /// <summary>
        /// Host-side record of one peer: Synchronized is set after its scene sync, Ready after its
        /// level warmup, Deadline bounds its joining or preparation, and Slot holds the spawn point
        /// index or -1 until it is spawned.
        /// </summary>
        private sealed class Member
        {
            public string CharacterId;
            public bool Synchronized;
            public bool Ready;
            public float Deadline;
            public int Slot = -1;
        }

        /// <summary>
        /// Join payload serialized with JsonUtility, which maps public field names to JSON keys, so
        /// host and client must use the same field names.
        /// </summary>
        [Serializable]
        private sealed class JoinRequest
        {
            public string sessionId;
            public string characterId;
        }

        private const string ReadyMessage = "GnoDebug.Ready";
        private const string StatusMessage = "GnoDebug.Status";
        internal const ushort Port = 47778;
        /// <summary>
        /// Seconds allowed for connecting, for level loading, and for each joining member to
        /// synchronize or get ready.
        /// </summary>
        private const float Timeout = 35f;
        private readonly NetworkManager _network;
        private readonly NetworkObject _playerPrefab;
        private readonly DebugPlayerContextSettings _settings;
        private readonly string _selectedCharacterId;
        /// <summary>
        /// _changed is raised after visible state changes; _failed is raised at most once, from
        /// Fail, with the reason.
        /// </summary>
        private readonly Action _changed;
        private readonly Action<string> _failed;
        /// <summary>
        /// Members by Netcode client id, filled only on the host, which lists itself under
        /// ServerClientId.
        /// </summary>
        private readonly Dictionary<ulong, Member> _members = new Dictionary<ulong, Member>();
        private NetworkSceneManager _scenes;
        /// <summary>
        /// Frame on which StartGame ran; Tick issues the scene load on a later frame, and -1 means
        /// no load is pending.
        /// </summary>
        private int _loadAfterFrame = -1;
        private bool _clientSynchronized;
        private bool _sceneEventComplete;
        private bool _localReady;
        /// <summary>
        /// Unscaled time at which the local level warmup ends; zero until BeginWarmup starts it.
        /// </summary>
        private float _warmupUntil;
        /// <summary>
        /// Unscaled time after which Tick fails a session still in Starting or Loading.
        /// </summary>
        private float _deadline;
        private bool _stopRequested;
        internal string FailureReason { get; private set; }

        public DebugLanSession Info { get; }
        public bool IsHost { get; }
        /// <summary>
        /// True once Netcode has assigned this peer's player object, which only the host's Spawn
        /// creates.
        /// </summary>
        public bool LocalPlayerReady => _network != null && _network.LocalClient?.PlayerObject != null;
        /// <summary>
        /// Synchronized member ids in ascending order; Publish sends status to these and skips the
        /// host itself.
        /// </summary>
        public IEnumerable<ulong> Clients =>
            _members.Where(pair => pair.Value.Synchronized)
                .Select(pair => pair.Key)
                .OrderBy(id => id);

        public DebugNetworkSession(DebugLanSession info, bool host,
            NetworkObject playerPrefab, DebugPlayerContextSettings settings,
            string characterId, Action changed, Action<string> failed)
        {
            Info = info;
            IsHost = host;
            _playerPrefab = playerPrefab;
            _settings = settings;
            _selectedCharacterId = characterId;
            _changed = changed;
            _failed = failed;
            _network = new GameObject("Debug NetworkManager")
                .AddComponent<NetworkManager>();
        }

        public void Start()
        {
            // Settings and the chosen character are checked before any transport is added or
            // networking starts.
            _settings.Validate();
            _settings.GetCharacter(_selectedCharacterId);
            Info.state = DebugSessionState.Starting;
            var transport = _network.gameObject.AddComponent<UnityTransport>();
            // The host listens on all IPv4 interfaces; a client connects to Info.ip on Info.port.
            transport.SetConnectionData(true, Info.ip, (ushort)Info.port, "0.0.0.0");
            // Approval is on, so each joiner passes through Approve with this JSON payload, and
            // neither approval nor the client creates a player object on its own; players appear
            // only through Spawn.
            _network.NetworkConfig = new NetworkConfig
            {
                NetworkTransport = transport,
                ConnectionApproval = true,
                ConnectionData = Encoding.UTF8.GetBytes(JsonUtility.ToJson(
                    new JoinRequest
                    {
                        sessionId = Info.id,
                        characterId = _selectedCharacterId
                    })),
                EnableSceneManagement = true,
                LoadSceneTimeOut = 25,
                ClientConnectionBufferTimeout = 25,
                ForceSamePrefabs = true,
                AutoSpawnPlayerPrefabClientSide = false
            };
            _network.AddNetworkPrefab(_playerPrefab.gameObject);
            if (IsHost)
                _network.ConnectionApprovalCallback += Approve;
            _network.OnClientDisconnectCallback += OnDisconnected;
            _network.OnTransportFailure += OnTransportFailure;
            _network.OnServerStopped += OnNetworkStopped;
            _network.OnClientStopped += OnNetworkStopped;
            var started = IsHost ? _network.StartHost() : _network.StartClient();
            if (!started)
                throw new InvalidOperationException(IsHost
                    ? "Could not start Host. Check the port."
                    : "Could not start Client.");
            _scenes = _network.SceneManager;
            _scenes.OnSceneEvent += OnSceneEvent;
            // A client still in Starting when this passes fails with Connection Timeout.
            _deadline = Time.unscaledTime + Timeout;
            if (IsHost)
            {
                // The host enters its own member table as already synchronized, so CanStart does
                // not wait on it.
                _members.Add(NetworkManager.ServerClientId, new Member
                {
                    Synchronized = true,
                    CharacterId = _selectedCharacterId
                });
                // Only the host handles ready reports and only clients handle status, matching who
                // sends each message.
                _network.CustomMessagingManager.RegisterNamedMessageHandler(
                    ReadyMessage, ReceiveReady);
                Info.state = DebugSessionState.Lobby;
                Publish();
            }
            else
            {
                _network.CustomMessagingManager.RegisterNamedMessageHandler(
                    StatusMessage, ReceiveStatus);
            }
        }

        /// <summary>
        /// Host-side approval: Approved stays false on every early return, so setting only Reason
        /// rejects the joiner with that text.
        /// </summary>
        private void Approve(NetworkManager.ConnectionApprovalRequest request,
            NetworkManager.ConnectionApprovalResponse response)
        {
            var id = request.ClientNetworkId;
            response.CreatePlayerObject = false;
            // The host's own connection is approved directly; its member was or will be added in
            // Start.
            if (id == NetworkManager.ServerClientId)
            {
                response.Approved = true;
                return;
            }
            switch (Info.state)
            {
                // Cases are tried in order, so the full-session guard wins over the plain
                // Lobby/InGame case; with max 4 and four members, a fifth joiner gets Session
                // Full.
                case DebugSessionState.Lobby when _members.Count >= Info.max:
                case DebugSessionState.InGame when _members.Count >= Info.max:
                    response.Reason = "Session Full";
                    return;
                case DebugSessionState.Lobby:
                case DebugSessionState.InGame:
                    JoinRequest join;
                    try
                    {
                        join = JsonUtility.FromJson<JoinRequest>(
                            Encoding.UTF8.GetString(request.Payload));
                        // A null parse or a different session id is rejected; any exception from
                        // parsing or from GetCharacter is reported as an invalid selection.
                        if (join == null || join.sessionId != Info.id)
                        {
                            response.Reason = "Session changed. Search again.";
                            return;
                        }
                        _settings.GetCharacter(join.characterId);
                    }
                    catch (Exception)
                    {
                        response.Reason =
                            "Invalid Debug character selection or incompatible client.";
                        return;
                    }
                    // Joiners start unsynchronized with their own 35 second deadline; Tick drops
                    // them if they neither synchronize nor, in game, report ready in time.
                    _members.Add(id, new Member
                    {
                        CharacterId = join.characterId,
                        Deadline = Time.unscaledTime + Timeout
                    });
                    response.Approved = true;
                    Publish();
                    return;
                default:
                    response.Reason = Info.state == DebugSessionState.Loading
                        ? "Session Loading"
                        : "Session unavailable";
                    return;
            }
        }

        /// <summary>
        /// The host may start only from Lobby, when every member has finished synchronizing and the
        /// level can be loaded from the build.
        /// </summary>
        public bool CanStart => IsHost && _network.IsHost
            && Info.state == DebugSessionState.Lobby
            && _members.Values.All(member => member.Synchronized)
            && Application.CanStreamedLevelBeLoaded(Info.level);

        public void StartGame()
        {
            if (!CanStart)
                return;
            Info.state = DebugSessionState.Loading;
            _deadline = Time.unscaledTime + Timeout;
            // LoadScene is not called here; Tick issues it on the first later frame.
            _loadAfterFrame = Time.frameCount;
            Publish();
        }

        private void OnSceneEvent(SceneEvent scene)
        {
            switch (scene.SceneEventType)
            {
                // Clients enter Loading as soon as the host starts loading the session level.
                case SceneEventType.Load
                    when scene.SceneName == Info.level && !IsHost:
                    EnterClientLoading();
                    break;
                // A client's own load completion counts only after its initial synchronization,
                // while the host's counts at once; either starts the two second warmup.
                case SceneEventType.LoadComplete
                    when scene.SceneName == Info.level
                        && scene.ClientId == _network.LocalClientId
                        && (IsHost || _clientSynchronized):
                    BeginWarmup();
                    break;
                // The host learns the load finished on all clients; any client that timed out
                // fails the whole session.
                case SceneEventType.LoadEventCompleted
                    when IsHost && scene.SceneName == Info.level:
                    if (scene.ClientsThatTimedOut.Count > 0)
                    {
                        Fail("Network scene load timed out.");
                    }
                    else
                    {
                        _sceneEventComplete = true;
                    }
                    break;
                // On the host this marks a joiner synchronized, which CanStart needs; on a client
                // whose synchronization already loaded the level, it goes straight to Loading and
                // warmup.
                case SceneEventType.SynchronizeComplete:
                    if (IsHost && _members.TryGetValue(scene.ClientId, out var member))
                    {
                        member.Synchronized = true;
                        Publish();
                    }
                    else if (!IsHost && scene.ClientId == _network.LocalClientId)
                    {
                        _clientSynchronized = true;
                        if (SceneManager.GetSceneByName(Info.level).isLoaded)
                        {
                            EnterClientLoading();
                            BeginWarmup();
                        }
                    }
                    break;
            }
        }

        private void EnterClientLoading()
        {
            // Repeated Load events or status messages do not reset the deadline once the session
            // is Loading.
            if (Info.state == DebugSessionState.Loading)
                return;
            Info.state = DebugSessionState.Loading;
            _deadline = Time.unscaledTime + Timeout;
            _changed();
        }

        private void BeginWarmup()
        {
            // Started once, so later load completions neither extend nor restart the warmup.
            if (_warmupUntil <= 0 && !_localReady)
                _warmupUntil = Time.unscaledTime + 2f;
        }

        private void ReceiveReady(ulong sender, FastBufferReader reader)
        {
            // Ready reports count only while loading or in game, and only from known, synchronized
            // members.
            if ((Info.state == DebugSessionState.Loading
                || Info.state == DebugSessionState.InGame)
                && _members.TryGetValue(sender, out var member)
                && member.Synchronized)
            {
                member.Ready = true;
            }
        }

        private void ReceiveStatus(ulong sender, FastBufferReader reader)
        {
            // Only a status from the host holding at least a byte and an int is read; TryBeginRead
            // reserves both for the unchecked ReadValue calls.
            if (sender != NetworkManager.ServerClientId
                || !reader.TryBeginRead(sizeof(byte) + sizeof(int)))
                return;
            reader.ReadValue(out byte state);
            reader.ReadValue(out int count);
            Info.players = count;
            // A client leaves Starting on the first Lobby status; a Loading or InGame status moves
            // it to Loading until its player object exists. Example: joining a running game,
            // InGame leads to Loading, and Tick switches to InGame once the host spawns the
            // player.
            if (state == (byte)DebugSessionState.Lobby
                && Info.state == DebugSessionState.Starting)
                Info.state = DebugSessionState.Lobby;
            else if (state == (byte)DebugSessionState.Loading
                && !LocalPlayerReady)
                EnterClientLoading();
            else if (state == (byte)DebugSessionState.InGame
                && !LocalPlayerReady)
                EnterClientLoading();
            _changed();
        }

        /// <summary>
        /// Host-side: refreshes players and canJoin, then sends the state byte and player count to
        /// every synchronized client except the host.
        /// </summary>
        private void Publish()
        {
            Info.players = _members.Count;
            Info.canJoin = (Info.state == DebugSessionState.Lobby
                || Info.state == DebugSessionState.InGame)
                && Info.players < Info.max;
            // The buffer is sized exactly for one byte and one int and is reused for every send.
            using (var writer = new FastBufferWriter(sizeof(byte) + sizeof(int),
                Allocator.Temp))
            {
                var state = (byte)Info.state;
                writer.WriteValueSafe(state);
                writer.WriteValueSafe(Info.players);
                foreach (var clientId in Clients)
                {
                    if (clientId == NetworkManager.ServerClientId)
                        continue;
                    _network.CustomMessagingManager.SendNamedMessage(
                        StatusMessage, clientId, writer);
                }
            }
            _changed();
        }

        /// <summary>
        /// Deadlines are stored in unscaled time, so now must be read from the same clock.
        /// </summary>
        public void Tick(float now)
        {
            if (Info.state == DebugSessionState.Stopping)
                return;
            // Deferred scene load from StartGame; any status other than Started fails the session.
            if (_loadAfterFrame >= 0 && Time.frameCount > _loadAfterFrame)
            {
                _loadAfterFrame = -1;
                var result = _scenes.LoadScene(Info.level, LoadSceneMode.Single);
                if (result != SceneEventProgressStatus.Started)
                {
                    Fail($"Network scene load failed: {result}");
                    return;
                }
            }
            // Only Starting and Loading time out here; Lobby and InGame have no session-wide
            // deadline.
            if (now >= _deadline)
            {
                if (Info.state == DebugSessionState.Starting)
                {
                    Fail("Connection Timeout");
                    return;
                }
                if (Info.state == DebugSessionState.Loading)
                {
                    Fail("Level preparation timed out.");
                    return;
                }
            }
            // When warmup ends, the level is fetched through DebugLevel.Get, then this peer is
            // ready: the host flags its own member, a client sends a one-byte ready message to the
            // host.
            if (!_localReady && _warmupUntil > 0 && now >= _warmupUntil)
            {
                DebugLevel.Get(Info.level);
                _localReady = true;
                if (IsHost)
                {
                    _members[NetworkManager.ServerClientId].Ready = true;
                }
                else
                {
                    using (var writer = new FastBufferWriter(1, Allocator.Temp))
                    {
                        byte ready = 1;
                        writer.WriteValueSafe(ready);
                        _network.CustomMessagingManager.SendNamedMessage(ReadyMessage,
                            NetworkManager.ServerClientId, writer);
                    }
                }
            }
            // Clients stop here and enter InGame only once their spawned player object has
            // arrived.
            if (!IsHost)
            {
                if (LocalPlayerReady && Info.state == DebugSessionState.Loading)
                {
                    Info.state = DebugSessionState.InGame;
                    _changed();
                }
                return;
            }
            // Iterates a copy because Remove and Publish change _members during the loop. A member
            // is dropped only if unspawned, past its deadline, and either unsynchronized or, in
            // game, still not ready.
            foreach (var pair in _members.ToArray())
            {
                var member = pair.Value;
                if (member.Slot < 0 && now >= member.Deadline
                    && (!member.Synchronized || (Info.state == DebugSessionState.InGame
                        && !member.Ready)))
                {
                    _network.DisconnectClient(pair.Key,
                        "Connection or level preparation timed out.");
                    _members.Remove(pair.Key);
                    Publish();
                }
            }
            // The host spawns everyone in ascending id order only after all clients loaded and
            // every member, host included, is ready; a false return means the session began
            // stopping.
            if (Info.state == DebugSessionState.Loading
                && _sceneEventComplete
                && _members.Values.All(member => member.Ready))
            {
                foreach (var pair in _members.OrderBy(pair => pair.Key))
                    if (!Spawn(pair.Key, pair.Value))
                    {
                        return;
                    }
                Info.state = DebugSessionState.InGame;
                Publish();
            }
            else if (Info.state == DebugSessionState.InGame)
            {
                // In game, late joiners are spawned as soon as they report ready.
                foreach (var pair in _members)
                    if (pair.Value.Ready && pair.Value.Slot < 0
                        && !Spawn(pair.Key, pair.Value))
                    {
                        return;
                    }
            }
        }

        private bool Spawn(ulong id, Member member)
        {
            // Picks the lowest slot below Info.max that no member holds; with slots 0 and 2 taken
            // it picks 1.
            var slot = Enumerable.Range(0, Info.max).First(index =>
                _members.Values.All(other => other.Slot != index));
            var point = DebugLevel.Get(Info.level).SpawnPoint(slot);
            var instance = UnityEngine.Object.Instantiate(_playerPrefab,
                point.position, point.rotation);
            try
            {
                // The character is selected before SpawnAsPlayerObject, whose true argument makes
                // the object go with the scene.
                instance.GetComponent<DebugPlayerContextNgo>()
                    .SelectCharacter(member.CharacterId);
                instance.SpawnAsPlayerObject(id, true);
                // If Fail or Stop ran during the spawn, no slot is recorded and Tick stops
                // spawning.
                if (Info.state == DebugSessionState.Stopping)
                    return false;
                member.Slot = slot;
                return true;
            }
            catch
            {
                // A failed select or spawn destroys the instance and rethrows.
                UnityEngine.Object.Destroy(instance.gameObject);
                throw;
            }
        }

        /// <summary>
        /// On the host, losing its own id fails the session and losing a client frees its member;
        /// on a client any disconnect fails the session, using the host's reason when one was sent.
        /// </summary>
        private void OnDisconnected(ulong id)
        {
            if (Info.state == DebugSessionState.Stopping)
                return;
            if (IsHost)
            {
                if (id == NetworkManager.ServerClientId)
                    Fail("Host network session stopped unexpectedly.");
                else if (_members.Remove(id))
                    Publish();
            }
            else
            {
                var reason = _network.DisconnectReason;
                if (string.IsNullOrEmpty(reason))
                    reason = Info.state == DebugSessionState.Starting
                        ? "Host unavailable or connection timed out."
                        : "Host disconnected.";
                Fail(reason);
            }
        }

        internal bool OwnsNetwork(NetworkManager network) =>
            _network != null && _network == network;

        internal void ReportPlayerFailure(Exception exception) =>
            Fail($"Debug PlayerContext initialization failed: {exception.Message}");

        private void Fail(string reason)
        {
            // Only the first failure is recorded; calls after Stop or during teardown are ignored,
            // so _failed fires once.
            if (_stopRequested || FailureReason != null
                || Info.state == DebugSessionState.Stopping
                || Info.state == DebugSessionState.Offline)
                return;
            FailureReason = reason;
            Info.state = DebugSessionState.Stopping;
            _failed(reason);
        }

        private void OnNetworkStopped(bool wasHost)
        {
            Fail(IsHost
                ? "Host network session stopped unexpectedly."
                : "Client network session stopped unexpectedly.");
        }

        private void OnTransportFailure()
        {
            Fail("Unity Transport connection failed.");
        }

        public void Stop()
        {
            if (_stopRequested)
                return;
            _stopRequested = true;
            Info.state = DebugSessionState.Stopping;
            if (_scenes != null)
                _scenes.OnSceneEvent -= OnSceneEvent;
            if (_network == null)
            {
                return;
            }
            // Handlers are removed before Shutdown so the session's own shutdown is not reported
            // as a failure through OnNetworkStopped or OnDisconnected.
            _network.OnClientDisconnectCallback -= OnDisconnected;
            _network.OnTransportFailure -= OnTransportFailure;
            _network.OnServerStopped -= OnNetworkStopped;
            _network.OnClientStopped -= OnNetworkStopped;
            if (IsHost)
                _network.ConnectionApprovalCallback -= Approve;
            // Shuts down only if networking is running and no shutdown is already under way.
            if (!_network.ShutdownInProgress
                && (_network.IsListening || _network.IsClient || _network.IsServer))
                _network.Shutdown(discardMessageQueue: false);
        }

        /// <summary>
        /// True when there is no manager, or it has stopped listening and finished shutting down.
        /// </summary>
        public bool IsStopped => _network == null
            || !_network.IsListening && !_network.ShutdownInProgress;

        /// <summary>
        /// Destroys the NetworkManager's GameObject and leaves the session Offline, where Fail no
        /// longer reports.
        /// </summary>
        public void DestroyManager()
        {
            if (_network != null)
                UnityEngine.Object.Destroy(_network.gameObject);
            _members.Clear();
            Info.state = DebugSessionState.Offline;
        }
    }
}
