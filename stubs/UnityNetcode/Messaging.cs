// Stand-in for Netcode for GameObjects' buffers, named messages and scene events (Unity.Netcode).
using System;
using System.Collections.Generic;
using System.IO;
using Unity.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;

namespace Unity.Netcode
{
    public class FastBufferWriter : IDisposable
    {
        private readonly MemoryStream m_Stream;
        /// <summary>
        /// The size here is only a starting capacity, so writes past it grow the stream, where
        /// Unity's writer of this size throws on overflow; the allocator is ignored.
        /// </summary>
        public FastBufferWriter(int size, Allocator allocator) => m_Stream = new MemoryStream(size);
        public void WriteValueSafe(byte value) => m_Stream.WriteByte(value);
        public void WriteValueSafe(int value) => m_Stream.Write(BitConverter.GetBytes(value));
        internal byte[] ToArray() => m_Stream.ToArray();
        public void Dispose() { }
    }

    public class FastBufferReader
    {
        private readonly byte[] m_Data;
        private int m_Position;
        internal FastBufferReader(byte[] data) => m_Data = data;
        public bool TryBeginRead(int bytes) => m_Position + bytes <= m_Data.Length;
        public void ReadValue(out byte value) => value = m_Data[m_Position++];
        public void ReadValue(out int value)
        {
            value = BitConverter.ToInt32(m_Data, m_Position);
            m_Position += 4;
        }
    }

    public class CustomMessagingManager
    {
        public delegate void HandleNamedMessageDelegate(ulong senderClientId, FastBufferReader messagePayload);
        private readonly Dictionary<string, HandleNamedMessageDelegate> m_Handlers = new Dictionary<string, HandleNamedMessageDelegate>();
        private readonly NetworkManager m_Manager;
        internal CustomMessagingManager(NetworkManager manager) => m_Manager = manager;

        public void RegisterNamedMessageHandler(string name, HandleNamedMessageDelegate callback) => m_Handlers[name] = callback;

        public void SendNamedMessage(string name, ulong clientId, FastBufferWriter writer) =>
            m_Manager.SendNamed(clientId, name, writer.ToArray());

        internal void Receive(ulong sender, string name, byte[] data)
        {
            if (m_Handlers.TryGetValue(name, out var handler)) handler(sender, new FastBufferReader(data));
        }
    }

    public enum SceneEventType { Load, LoadComplete, LoadEventCompleted, SynchronizeComplete }
    public enum SceneEventProgressStatus { Started, SceneEventInProgress, InvalidSceneName, ServerOnlyAction }

    public class SceneEvent
    {
        public SceneEventType SceneEventType;
        public string SceneName;
        public ulong ClientId;
        public List<ulong> ClientsThatTimedOut = new List<ulong>();
    }

    /// <summary>The server loads a scene for everyone; LoadEventCompleted follows once every client loaded it or the time-out passed.</summary>
    public class NetworkSceneManager
    {
        public delegate void SceneEventDelegate(SceneEvent sceneEvent);
        public event SceneEventDelegate OnSceneEvent;

        private readonly NetworkManager m_Manager;
        private string m_Loading;
        private HashSet<ulong> m_Waiting;
        private float m_Deadline;
        private bool m_ServerLoaded;

        internal NetworkSceneManager(NetworkManager manager) => m_Manager = manager;

        /// <summary>
        /// EnableSceneManagement is not checked, so the server loads the scene and tells clients
        /// even when it is off, where Netcode returns SceneManagementNotEnabled.
        /// </summary>
        public SceneEventProgressStatus LoadScene(string sceneName, LoadSceneMode loadSceneMode)
        {
            if (!m_Manager.IsServer) return SceneEventProgressStatus.ServerOnlyAction;
            if (m_Loading != null) return SceneEventProgressStatus.SceneEventInProgress;
            if (!UnityEngine.SceneManagement.SceneManager.HasScene(sceneName)) return SceneEventProgressStatus.InvalidSceneName;
            m_Loading = sceneName;
            m_Waiting = new HashSet<ulong>(m_Manager.RemoteClients);
            m_Deadline = Time.unscaledTime + m_Manager.NetworkConfig.LoadSceneTimeOut;
            m_ServerLoaded = false;
            foreach (var id in m_Waiting) m_Manager.Send(id, NetworkManager.Msg.SceneLoad, w => w.Write(sceneName));
            Raise(SceneEventType.Load, sceneName, NetworkManager.ServerClientId);
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, loadSceneMode).completed += _ =>
            {
                m_ServerLoaded = true;
                Raise(SceneEventType.LoadComplete, sceneName, NetworkManager.ServerClientId);
            };
            return SceneEventProgressStatus.Started;
        }

        internal void ClientLoaded(ulong id, string sceneName)
        {
            if (m_Loading == sceneName && m_Waiting.Remove(id)) Raise(SceneEventType.LoadComplete, sceneName, id);
        }

        internal void ClientLeft(ulong id) => m_Waiting?.Remove(id);

        internal void Tick()
        {
            if (m_Loading == null || !m_ServerLoaded || (m_Waiting.Count > 0 && Time.unscaledTime < m_Deadline)) return;
            // Only the timed-out clients are listed; Netcode's LoadEventCompleted also fills
            // ClientsThatCompleted, which this stub lacks.
            var done = new SceneEvent { SceneEventType = SceneEventType.LoadEventCompleted, SceneName = m_Loading, ClientsThatTimedOut = new List<ulong>(m_Waiting) };
            m_Loading = null;
            OnSceneEvent?.Invoke(done);
        }

        internal void Raise(SceneEventType type, string sceneName, ulong clientId) =>
            OnSceneEvent?.Invoke(new SceneEvent { SceneEventType = type, SceneName = sceneName, ClientId = clientId });
    }
}
