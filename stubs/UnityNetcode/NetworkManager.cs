// Stand-in for Netcode for GameObjects' NetworkManager (Unity.Netcode): host and client over the transport, approval, synchronization, spawning, named messages and RPCs; while it listens, frames run in real time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Unity.Netcode
{
    public class NetworkConfig
    {
        public UnityTransport NetworkTransport;
        public bool ConnectionApproval;
        public byte[] ConnectionData;
        public bool EnableSceneManagement;
        public int LoadSceneTimeOut;
        /// <summary>
        /// No code here reads ClientConnectionBufferTimeout, so a client that connects but never
        /// sends its approval request stays connected, whereas Netcode drops it after that many
        /// seconds.
        /// </summary>
        public int ClientConnectionBufferTimeout;
        public bool ForceSamePrefabs;
        public bool AutoSpawnPlayerPrefabClientSide;
    }

    public class NetworkClient
    {
        public NetworkObject PlayerObject { get; internal set; }
    }

    public class NetworkManager : MonoBehaviour
    {
        internal enum Msg : byte { Connect, Approved, Disconnect, SyncEnd, SyncComplete, SceneLoad, LoadComplete, Spawn, Despawn, Named, Rpc, Pose }

        public sealed class ConnectionApprovalRequest
        {
            public ulong ClientNetworkId { get; internal set; }
            public byte[] Payload { get; internal set; }
        }

        public sealed class ConnectionApprovalResponse
        {
            public bool Approved { get; set; }
            public bool CreatePlayerObject { get; set; }
            public string Reason { get; set; }
        }

        public const ulong ServerClientId = 0;
        private static readonly List<NetworkManager> s_Listening = new List<NetworkManager>();
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static double s_ClockAnchor = -1;
        private static float s_TimeAnchor;

        private readonly Dictionary<string, GameObject> m_Prefabs = new Dictionary<string, GameObject>();
        private readonly Dictionary<ulong, NetworkClient> m_Clients = new Dictionary<ulong, NetworkClient>();
        private readonly Dictionary<ulong, NetworkObject> m_Spawned = new Dictionary<ulong, NetworkObject>();
        private readonly Queue<(ulong id, byte[] data)> m_Inbox = new Queue<(ulong, byte[])>();
        private readonly List<(UnityTransport.NetEvent, ulong, byte[])> m_Events = new List<(UnityTransport.NetEvent, ulong, byte[])>();
        private UnityTransport m_Transport;
        private AsyncOperation m_Loading;
        private ulong m_NextObjectId;

        public static NetworkManager Singleton { get; private set; }
        public NetworkConfig NetworkConfig { get; set; }
        public NetworkSceneManager SceneManager { get; }
        public CustomMessagingManager CustomMessagingManager { get; }
        public NetworkClient LocalClient { get; private set; }
        public ulong LocalClientId { get; private set; }
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public bool IsListening { get; private set; }
        public bool ShutdownInProgress { get; private set; }
        public string DisconnectReason { get; private set; }

        public Action<ConnectionApprovalRequest, ConnectionApprovalResponse> ConnectionApprovalCallback;
        public event Action<ulong> OnClientDisconnectCallback;
        public event Action OnTransportFailure;
        public event Action<bool> OnServerStopped;
        public event Action<bool> OnClientStopped;

        public NetworkManager()
        {
            SceneManager = new NetworkSceneManager(this);
            CustomMessagingManager = new CustomMessagingManager(this);
        }

        internal IEnumerable<ulong> RemoteClients => m_Clients.Keys.Where(id => id != ServerClientId).ToList();

        private void Awake()
        {
            Singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        public void AddNetworkPrefab(GameObject prefab)
        {
            prefab.GetComponent<NetworkObject>().m_PrefabId = prefab.name;
            m_Prefabs[prefab.name] = prefab;
        }

        public bool StartHost()
        {
            m_Transport = NetworkConfig.NetworkTransport;
            if (IsListening || !m_Transport.StartServer()) return false;
            Listen(server: true, client: true);
            LocalClient = m_Clients[ServerClientId] = new NetworkClient();
            var response = new ConnectionApprovalResponse { Approved = !NetworkConfig.ConnectionApproval };
            // The host's response is not read afterwards, so neither Approved nor
            // CreatePlayerObject changes anything for the host; Netcode spawns the host's player
            // prefab when CreatePlayerObject is set.
            ConnectionApprovalCallback?.Invoke(new ConnectionApprovalRequest { Payload = NetworkConfig.ConnectionData }, response);
            return true;
        }

        public bool StartClient()
        {
            m_Transport = NetworkConfig.NetworkTransport;
            if (IsListening || !m_Transport.StartClient()) return false;
            Listen(server: false, client: true);
            LocalClient = new NetworkClient();
            return true;
        }

        private void Listen(bool server, bool client)
        {
            IsServer = server;
            IsClient = client;
            IsListening = true;
            DisconnectReason = string.Empty;
            s_Listening.Add(this);
        }

        public void DisconnectClient(ulong clientId, string reason)
        {
            // Called on a client this quietly does nothing, unlike Netcode, which throws a
            // NotServerException.
            if (!IsServer || !m_Clients.ContainsKey(clientId)) return;
            Send(clientId, Msg.Disconnect, w => w.Write(reason ?? string.Empty));
            m_Transport.DisconnectRemote(clientId);
            ClientLeft(clientId);
        }

        public void Shutdown(bool discardMessageQueue = false)
        {
            if (IsListening) ShutdownInProgress = true;
        }

        private void StopNow()
        {
            var (server, client, host) = (IsServer, IsClient, IsHost);
            foreach (var o in m_Spawned.Values.ToList())
            {
                o.Despawn();
                if (o != null) Destroy(o.gameObject);
            }
            m_Spawned.Clear();
            m_Clients.Clear();
            m_Inbox.Clear();
            m_Transport?.Shutdown();
            IsServer = IsClient = IsListening = ShutdownInProgress = false;
            s_Listening.Remove(this);
            if (server) OnServerStopped?.Invoke(host);
            if (client) OnClientStopped?.Invoke(host);
        }

        private void Update()
        {
            if (ShutdownInProgress) StopNow();
            if (!IsListening) return;
            m_Events.Clear();
            m_Transport.Poll(m_Events);
            foreach (var (kind, id, data) in m_Events)
            {
                if (!IsServer) m_Inbox.Enqueue((id, kind == UnityTransport.NetEvent.Data ? data : kind == UnityTransport.NetEvent.Connect ? Array.Empty<byte>() : null));
                else if (kind == UnityTransport.NetEvent.Data) ServerReceive(id, data);
                else if (kind == UnityTransport.NetEvent.Disconnect && m_Clients.ContainsKey(id)) ClientLeft(id);
            }
            while (IsListening && !IsServer && m_Inbox.Count > 0 && (m_Loading == null || m_Loading.isDone))
            {
                var (_, data) = m_Inbox.Dequeue();
                if (data == null)
                {
                    OnClientDisconnectCallback?.Invoke(LocalClientId);
                    StopNow();
                }
                else if (data.Length == 0) Send(ServerClientId, Msg.Connect, w => Bytes(w, NetworkConfig.ConnectionData));
                else ClientReceive(data);
            }
            if (IsServer) SceneManager.Tick();
        }

        private void OnDestroy()
        {
            if (IsListening) StopNow();
            if (Singleton == this) Singleton = null;
        }

        private void ClientLeft(ulong id)
        {
            m_Clients.Remove(id);
            SceneManager.ClientLeft(id);
            foreach (var o in m_Spawned.Values.Where(o => o.OwnerClientId == id).ToList()) Destroy(o.gameObject);
            OnClientDisconnectCallback?.Invoke(id);
        }

        private void ServerReceive(ulong id, byte[] data)
        {
            var r = new BinaryReader(new MemoryStream(data));
            var kind = (Msg)r.ReadByte();
            if (kind == Msg.Connect && !m_Clients.ContainsKey(id))
            {
                // CreatePlayerObject starts true but is never read, so no player prefab is spawned
                // for an approved client as Netcode would; objects reach the client only through
                // the spawn replay below and later spawns.
                var response = new ConnectionApprovalResponse { Approved = !NetworkConfig.ConnectionApproval, CreatePlayerObject = true };
                ConnectionApprovalCallback?.Invoke(new ConnectionApprovalRequest { ClientNetworkId = id, Payload = r.ReadBytes(r.ReadInt32()) }, response);
                if (!response.Approved)
                {
                    Send(id, Msg.Disconnect, w => w.Write(response.Reason ?? string.Empty));
                    m_Transport.DisconnectRemote(id);
                    return;
                }
                m_Clients[id] = new NetworkClient();
                // The client is sent the server's active scene to load whether or not
                // EnableSceneManagement is set; Netcode synchronizes scenes this way only when it
                // is.
                Send(id, Msg.Approved, w => { w.Write(id); w.Write(UnitySceneManager.GetActiveScene().name); });
                foreach (var o in m_Spawned.Values) Send(id, Msg.Spawn, w => WriteSpawn(w, o));
                Send(id, Msg.SyncEnd, w => { });
                return;
            }
            if (!m_Clients.ContainsKey(id)) return;
            switch (kind)
            {
                case Msg.SyncComplete: SceneManager.Raise(SceneEventType.SynchronizeComplete, UnitySceneManager.GetActiveScene().name, id); break;
                case Msg.LoadComplete: SceneManager.ClientLoaded(id, r.ReadString()); break;
                case Msg.Named: CustomMessagingManager.Receive(id, r.ReadString(), r.ReadBytes(r.ReadInt32())); break;
                case Msg.Rpc:
                    if (!m_Spawned.TryGetValue(r.ReadUInt64(), out var target)) return;
                    var behaviour = target.Behaviours[r.ReadInt32()];
                    var method = behaviour.GetType().GetMethod(r.ReadString(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    var args = method.GetParameters().Select(_ => (object)new Vector2(r.ReadSingle(), r.ReadSingle())).ToArray();
                    if (method.GetCustomAttribute<RpcAttribute>().InvokePermission == RpcInvokePermission.Owner && target.OwnerClientId != id) return;
                    method.Invoke(behaviour, args);
                    break;
            }
        }

        private void ClientReceive(byte[] data)
        {
            var r = new BinaryReader(new MemoryStream(data));
            switch ((Msg)r.ReadByte())
            {
                case Msg.Approved:
                    LocalClientId = r.ReadUInt64();
                    var scene = r.ReadString();
                    if (UnitySceneManager.GetActiveScene().name != scene) m_Loading = UnitySceneManager.LoadSceneAsync(scene);
                    break;
                case Msg.Disconnect: DisconnectReason = r.ReadString(); break;
                case Msg.SyncEnd:
                    Send(ServerClientId, Msg.SyncComplete, w => { });
                    SceneManager.Raise(SceneEventType.SynchronizeComplete, UnitySceneManager.GetActiveScene().name, LocalClientId);
                    break;
                case Msg.SceneLoad:
                    var name = r.ReadString();
                    SceneManager.Raise(SceneEventType.Load, name, LocalClientId);
                    m_Loading = UnitySceneManager.LoadSceneAsync(name);
                    m_Loading.completed += _ =>
                    {
                        Send(ServerClientId, Msg.LoadComplete, w => w.Write(name));
                        SceneManager.Raise(SceneEventType.LoadComplete, name, LocalClientId);
                    };
                    break;
                case Msg.Spawn:
                    var (id, prefab, owner) = (r.ReadUInt64(), r.ReadString(), r.ReadUInt64());
                    var o = Instantiate(m_Prefabs[prefab].GetComponent<NetworkObject>(), ReadVector(r), new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()));
                    o.ReadState(r);
                    Register(o, id, owner);
                    break;
                case Msg.Despawn:
                    if (m_Spawned.Remove(r.ReadUInt64(), out var gone) && gone != null)
                    {
                        gone.Despawn();
                        Destroy(gone.gameObject);
                    }
                    break;
                case Msg.Named: CustomMessagingManager.Receive(ServerClientId, r.ReadString(), r.ReadBytes(r.ReadInt32())); break;
                case Msg.Pose:
                    if (m_Spawned.TryGetValue(r.ReadUInt64(), out var moved) && moved != null)
                        moved.transform.SetPositionAndRotation(ReadVector(r), new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()));
                    break;
            }
        }

        internal void Spawn(NetworkObject o, ulong owner)
        {
            Register(o, ++m_NextObjectId, owner);
            foreach (var id in RemoteClients) Send(id, Msg.Spawn, w => WriteSpawn(w, o));
        }

        private void Register(NetworkObject o, ulong id, ulong owner)
        {
            o.NetworkObjectId = id;
            o.OwnerClientId = owner;
            o.Manager = this;
            m_Spawned[id] = o;
            // Any object a client owns becomes its PlayerObject, the latest spawned winning, and
            // on the server a server-owned object becomes the host's, since LocalClientId stays 0
            // there; Netcode sets PlayerObject only for player objects.
            if (owner == LocalClientId) LocalClient.PlayerObject = o;
            else if (m_Clients.TryGetValue(owner, out var client)) client.PlayerObject = o;
            o.IsSpawned = true;
            foreach (var b in o.Behaviours) b.OnNetworkSpawn();
        }

        internal void Forget(NetworkObject o)
        {
            m_Spawned.Remove(o.NetworkObjectId);
            if (IsServer) foreach (var id in RemoteClients) Send(id, Msg.Despawn, w => w.Write(o.NetworkObjectId));
        }

        private static void WriteSpawn(BinaryWriter w, NetworkObject o)
        {
            w.Write(o.NetworkObjectId);
            w.Write(o.m_PrefabId);
            w.Write(o.OwnerClientId);
            WritePose(w, o.transform);
            o.WriteState(w);
        }

        private static void WritePose(BinaryWriter w, Transform t)
        {
            var (p, q) = (t.position, t.rotation);
            foreach (var f in new[] { p.x, p.y, p.z, q.x, q.y, q.z, q.w }) w.Write(f);
        }

        private static Vector3 ReadVector(BinaryReader r) => new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
        private static void Bytes(BinaryWriter w, byte[] data) { w.Write(data.Length); w.Write(data); }

        internal void SendPose(NetworkObject o)
        {
            foreach (var id in RemoteClients) Send(id, Msg.Pose, w => { w.Write(o.NetworkObjectId); WritePose(w, o.transform); });
        }

        internal void SendNamed(ulong clientId, string name, byte[] data) => Send(clientId, Msg.Named, w => { w.Write(name); Bytes(w, data); });

        /// <summary>
        /// RPCs travel only from a client to the server, which alone dispatches them, so nothing
        /// here delivers RPCs from the server to clients as Netcode does.
        /// </summary>
        internal void SendRpc(NetworkBehaviour behaviour, string method, object[] args) => Send(ServerClientId, Msg.Rpc, w =>
        {
            w.Write(behaviour.NetworkObject.NetworkObjectId);
            w.Write(Array.IndexOf(behaviour.NetworkObject.Behaviours, behaviour));
            w.Write(method);
            foreach (Vector2 v in args) { w.Write(v.x); w.Write(v.y); } // the project's RPCs take Vector2s only
        });

        internal void Send(ulong clientId, Msg kind, Action<BinaryWriter> body)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write((byte)kind);
            body(w);
            m_Transport.Send(clientId, stream.ToArray());
        }

#pragma warning disable CA2255 // real-time pacing is part of the engine's network layer, installed when its assembly loads
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void InstallPacing()
        {
            EngineLoop.BeforeFrame += Pace;
            EngineLoop.InputHandlers.Add(Sleep);
        }

        /// <summary>While a session listens, each frame waits for its real time, so peers in other processes keep pace.</summary>
        private static void Pace()
        {
            if (s_Listening.Count == 0) { s_ClockAnchor = -1; return; }
            if (s_ClockAnchor < 0) (s_ClockAnchor, s_TimeAnchor) = (s_Clock.Elapsed.TotalSeconds, Time.unscaledTime);
            var wait = (Time.unscaledTime - s_TimeAnchor) - (s_Clock.Elapsed.TotalSeconds - s_ClockAnchor);
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(Math.Min(wait, 0.1)));
        }

        /// <summary>"sleep MS" waits real milliseconds before the next frame (for a peer in another process to answer).</summary>
        private static bool Sleep(string line)
        {
            if (!line.StartsWith("sleep ")) return false;
            Thread.Sleep(int.Parse(line.Substring(6)));
            return true;
        }
    }
}
