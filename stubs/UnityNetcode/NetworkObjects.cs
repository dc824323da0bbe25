// Stand-in for Netcode for GameObjects' objects (Unity.Netcode): NetworkObject, NetworkBehaviour, NetworkVariable, RPC attributes and NetworkTransform.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Unity.Netcode
{
    public enum NetworkVariableWritePermission { Server }
    public enum SendTo { Server }
    public enum RpcInvokePermission { Everyone, Owner }
    public enum RpcDelivery { Reliable, Unreliable }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RpcAttribute : Attribute
    {
        public RpcAttribute(SendTo target) { }
        public RpcInvokePermission InvokePermission { get; set; } = RpcInvokePermission.Everyone;
        public RpcDelivery Delivery { get; set; }
    }

    public abstract class NetworkVariableBase
    {
        internal abstract void Write(BinaryWriter writer);
        internal abstract void Read(BinaryReader reader);
    }

    /// <summary>Its value travels with the spawn; only values built from their text (such as FixedString64Bytes) are carried.</summary>
    public class NetworkVariable<T> : NetworkVariableBase
    {
        public NetworkVariable(NetworkVariableWritePermission writePerm) { }

        public T Value { get; set; }

        internal override void Write(BinaryWriter writer) => writer.Write(Value?.ToString() ?? string.Empty);
        internal override void Read(BinaryReader reader) => Value = (T)Activator.CreateInstance(typeof(T), reader.ReadString());
    }

    public class NetworkObject : MonoBehaviour
    {
        [SerializeField] internal string m_PrefabId;
        internal NetworkManager Manager;

        public ulong NetworkObjectId { get; internal set; }
        public ulong OwnerClientId { get; internal set; }
        public bool IsSpawned { get; internal set; }

        /// <summary>
        /// destroyWithScene is ignored here, whereas in Netcode for GameObjects it decides whether
        /// the player object is destroyed when its scene unloads.
        /// </summary>
        public void SpawnAsPlayerObject(ulong clientId, bool destroyWithScene) => NetworkManager.Singleton.Spawn(this, clientId);

        internal NetworkBehaviour[] Behaviours => GetComponents<NetworkBehaviour>();

        internal void WriteState(BinaryWriter writer)
        {
            foreach (var b in Behaviours) foreach (var v in b.Variables) v.Write(writer);
        }

        internal void ReadState(BinaryReader reader)
        {
            foreach (var b in Behaviours) foreach (var v in b.Variables) v.Read(reader);
        }

        internal void Despawn()
        {
            if (!IsSpawned) return;
            IsSpawned = false;
            foreach (var b in Behaviours) b.OnNetworkDespawn();
        }

        private void OnDestroy()
        {
            if (IsSpawned && Manager != null) Manager.Forget(this);
            Despawn();
        }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkObject NetworkObject => GetComponent<NetworkObject>();
        public NetworkManager NetworkManager => NetworkObject != null && NetworkObject.Manager != null ? NetworkObject.Manager : NetworkManager.Singleton;
        public bool IsSpawned => NetworkObject != null && NetworkObject.IsSpawned;
        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsOwner => IsSpawned && NetworkObject.OwnerClientId == NetworkManager.LocalClientId;

        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }

        internal IEnumerable<NetworkVariableBase> Variables =>
            GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => typeof(NetworkVariableBase).IsAssignableFrom(f.FieldType)).OrderBy(f => f.Name)
                .Select(f => (NetworkVariableBase)f.GetValue(this));

        /// <summary>
        /// Stands in for the prologue Netcode's code generation puts into an [Rpc] method: true when
        /// the call was sent to the peer that runs it (the server), so the caller must not run the body.
        /// </summary>
        protected bool RpcSent(string method, params object[] args)
        {
            if (IsServer) return false;
            NetworkManager.SendRpc(this, method, args);
            return true;
        }
    }
}

namespace Unity.Netcode.Components
{
    /// <summary>The server sends the object's pose to the clients when it changes.</summary>
    public class NetworkTransform : NetworkBehaviour
    {
        private Vector3 m_Position;
        private Quaternion m_Rotation;

        private void LateUpdate()
        {
            // The stub sends the pose on any exact change of position or rotation, while Netcode's
            // NetworkTransform sends only changes past its position and rotation thresholds.
            if (!IsSpawned || !IsServer || (transform.position == m_Position && transform.rotation == m_Rotation)) return;
            m_Position = transform.position;
            m_Rotation = transform.rotation;
            NetworkManager.SendPose(NetworkObject);
        }
    }
}
