// Stand-in for Unity Transport (Unity.Netcode.Transports.UTP): length-framed messages over TCP sockets on the loopback address only.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        internal enum NetEvent { Connect, Data, Disconnect }

        private sealed class Link
        {
            public Socket Socket;
            public readonly List<byte> Received = new List<byte>();
        }

        private string m_Address = "127.0.0.1";
        private ushort m_Port = 7777;
        private Socket m_Listener;
        private Task m_Connecting;
        private Socket m_Connector;
        private readonly Dictionary<ulong, Link> m_Links = new Dictionary<ulong, Link>();
        private ulong m_NextId;

        /// <summary>The stand-in listens on the connect address itself (never on every interface), and only a loopback address is taken.</summary>
        public void SetConnectionData(bool forceOverrideCommandLineArgs, string ipv4Address, ushort port, string listenAddress = null)
        {
            // forceOverrideCommandLineArgs and listenAddress are ignored in this stub, which reads
            // no command-line arguments, whereas in Unity Transport the flag makes these values
            // win over an address or port given on the command line.
            m_Address = ipv4Address;
            m_Port = port;
        }

        private IPEndPoint EndPoint() =>
            IPAddress.TryParse(m_Address, out var ip) && IPAddress.IsLoopback(ip) ? new IPEndPoint(ip, m_Port) : null;

        internal bool StartServer()
        {
            var ep = EndPoint();
            if (ep == null) return false;
            try
            {
                m_Listener = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                m_Listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                m_Listener.Bind(ep);
                m_Listener.Listen(16);
                return true;
            }
            catch (SocketException)
            {
                m_Listener?.Dispose();
                m_Listener = null;
                return false;
            }
        }

        internal bool StartClient()
        {
            var ep = EndPoint();
            if (ep == null) return false;
            m_Connector = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            m_Connecting = m_Connector.ConnectAsync(ep);
            return true;
        }

        internal void Send(ulong id, byte[] data)
        {
            if (!m_Links.TryGetValue(id, out var link)) return;
            var frame = new byte[data.Length + 4];
            BitConverter.TryWriteBytes(frame, data.Length);
            data.CopyTo(frame, 4);
            try { link.Socket.Send(frame); }
            catch (SocketException) { }
        }

        internal void Poll(List<(NetEvent, ulong, byte[])> events)
        {
            if (m_Connecting != null && m_Connecting.IsCompleted)
            {
                if (m_Connecting.IsCompletedSuccessfully)
                {
                    m_Links[0] = new Link { Socket = m_Connector };
                    events.Add((NetEvent.Connect, 0, null));
                }
                else events.Add((NetEvent.Disconnect, 0, null));
                m_Connecting = null;
            }
            while (m_Listener != null && m_Listener.Poll(0, SelectMode.SelectRead))
            {
                var id = ++m_NextId;
                m_Links[id] = new Link { Socket = m_Listener.Accept() };
                m_Links[id].Socket.NoDelay = true;
                events.Add((NetEvent.Connect, id, null));
            }
            foreach (var (id, link) in new List<KeyValuePair<ulong, Link>>(m_Links))
            {
                var closed = false;
                try
                {
                    if (link.Socket.Poll(0, SelectMode.SelectRead))
                    {
                        var buffer = new byte[Math.Max(1, link.Socket.Available)];
                        var n = link.Socket.Receive(buffer);
                        closed = n == 0;
                        for (var i = 0; i < n; i++) link.Received.Add(buffer[i]);
                    }
                }
                catch (SocketException) { closed = true; }
                while (link.Received.Count >= 4)
                {
                    var length = BitConverter.ToInt32(link.Received.GetRange(0, 4).ToArray());
                    if (link.Received.Count < length + 4) break;
                    events.Add((NetEvent.Data, id, link.Received.GetRange(4, length).ToArray()));
                    link.Received.RemoveRange(0, length + 4);
                }
                if (closed)
                {
                    DisconnectRemote(id);
                    events.Add((NetEvent.Disconnect, id, null));
                }
            }
        }

        internal void DisconnectRemote(ulong id)
        {
            if (!m_Links.Remove(id, out var link)) return;
            try { link.Socket.Shutdown(SocketShutdown.Both); } catch (SocketException) { }
            link.Socket.Dispose();
        }

        internal void Shutdown()
        {
            foreach (var id in new List<ulong>(m_Links.Keys)) DisconnectRemote(id);
            m_Listener?.Dispose();
            m_Listener = null;
            if (m_Connecting != null) m_Connector.Dispose();
            m_Connecting = null;
        }

        private void OnDestroy() => Shutdown();
    }
}
