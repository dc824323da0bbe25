using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

namespace Solbetor.GNO.DebugRuntime
{
    /// <summary>
    /// Finds debug sessions on the local network: a searching client sends a probe to the discovery
    /// address once a second and lists the hosts that answer; a host answers each probe with its
    /// live session details. Entries not refreshed for a few seconds drop out.
    /// </summary>
    internal sealed class DebugLanDiscovery : IDisposable
    {
        internal const int Port = 47777;
        private const string Probe = "GnoDebug.Probe";
        private const float ProbeInterval = 1f;
        private const float Expiry = 3.5f;

        /// <summary>
        /// The discovery address, a setting: probes go there and hosts answer there. Runs and tests
        /// keep it on the loopback address.
        /// </summary>
        internal static string Address = "127.0.0.1";

        private readonly string[] _levels;
        private readonly DebugLanSession _hosted;
        private readonly UdpClient _socket;
        private readonly Dictionary<string, (DebugLanSession session, string json, float seen)> _found =
            new Dictionary<string, (DebugLanSession, string, float)>();
        private float _nextProbe;

        public IEnumerable<DebugLanSession> Sessions => _found.Values.Select(entry => entry.session);

        /// <summary>
        /// With a session it answers for that host; without one it searches for hosts whose level is
        /// among the given levels.
        /// </summary>
        public DebugLanDiscovery(string[] levels, DebugLanSession hosted)
        {
            _levels = levels;
            _hosted = hosted;
            _socket = new UdpClient(new IPEndPoint(SelectAddress(), hosted != null ? Port : 0));
        }

        public static IPAddress SelectAddress() => IPAddress.Parse(Address);

        /// <summary>
        /// Returns true when the list of found sessions changed.
        /// </summary>
        public bool Tick(float now)
        {
            bool changed = false;
            if (_hosted == null && now >= _nextProbe)
            {
                _nextProbe = now + ProbeInterval;
                byte[] probe = Encoding.UTF8.GetBytes(Probe);
                _socket.Send(probe, probe.Length, new IPEndPoint(SelectAddress(), Port));
            }
            while (_socket.Available > 0)
            {
                IPEndPoint from = null;
                byte[] data;
                try { data = _socket.Receive(ref from); }
                catch (SocketException) { continue; }
                string text = Encoding.UTF8.GetString(data);
                if (_hosted != null)
                {
                    if (text != Probe) continue;
                    byte[] answer = Encoding.UTF8.GetBytes(JsonUtility.ToJson(_hosted));
                    _socket.Send(answer, answer.Length, from);
                    continue;
                }
                DebugLanSession session;
                try { session = JsonUtility.FromJson<DebugLanSession>(text); }
                catch (Exception) { continue; }
                // Sessions for a level this build does not list cannot be joined, so they are not shown.
                if (session == null || string.IsNullOrEmpty(session.id) || Array.IndexOf(_levels, session.level) < 0) continue;
                session.ip = from.Address.ToString();
                changed |= !_found.TryGetValue(session.id, out var known) || known.json != text;
                _found[session.id] = (session, text, now);
            }
            foreach (var entry in _found.Where(pair => now - pair.Value.seen > Expiry).ToArray())
                changed |= _found.Remove(entry.Key);
            return changed;
        }

        public void Dispose() => _socket.Dispose();
    }
}
