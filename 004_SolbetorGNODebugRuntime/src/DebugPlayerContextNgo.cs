/*
 * Carries a Debug player's character choice and movement over Netcode for GameObjects. The
 * character ID is written before spawn into a server-written network variable, so OnNetworkSpawn
 * on each peer initializes the same character from it. In Update the owner samples input at most
 * every 0.05 seconds and passes it to AcceptCommand, directly when it is also the server and
 * through MoveRpc otherwise. Only the server moves the player, using the last accepted command.
 */
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace Solbetor.GNO.DebugRuntime
{
    /// <summary>
    /// NGO authority and movement RPC layer.
    /// </summary>
    [RequireComponent(typeof(DebugPlayerContext))]
    public sealed class DebugPlayerContextNgo : NetworkBehaviour
    {
        private readonly NetworkVariable<FixedString64Bytes> _characterId =
            new(writePerm: NetworkVariableWritePermission.Server);

        private DebugPlayerContext _player;
        private Vector2 _movement;
        private float _lastCommand;
        private float _nextSend;

        internal void SelectCharacter(string characterId)
        {
            // Throwing once spawned means the ID only ever enters as the variable's initial value.
            // No change handler exists, so a later write would never re-initialize the player.
            if (IsSpawned)
                throw new System.InvalidOperationException("Select a Debug character before network spawn.");

            _characterId.Value = new FixedString64Bytes(characterId);
            GetComponent<DebugPlayerContext>().Initialize(characterId);
        }

        public override void OnNetworkSpawn()
        {
            _player = GetComponent<DebugPlayerContext>();
            try
            {
                _player.Initialize(_characterId.Value.ToString());
                if (IsOwner)
                    _player.ActivateLocalView(localSimulation: false);
            }
            catch (System.Exception exception)
            {
                Debug.LogException(exception, this);
                // Shuts down only when the menu did not take the failure and the manager is
                // running and not already stopping. Queued messages are kept rather than
                // discarded.
                if (!DebugMainMenu.TryReportPlayerFailure(NetworkManager, exception) &&
                    NetworkManager != null &&
                    NetworkManager.IsListening &&
                    !NetworkManager.ShutdownInProgress)
                    NetworkManager.Shutdown(discardMessageQueue: false);
            }
        }

        public override void OnNetworkDespawn()
        {
            if (_player != null) _player.Release();
            // Clears the accepted command so a respawn does not resume the old movement.
            _movement = Vector2.zero;
        }

        private void Update()
        {
            if (!IsSpawned || _player == null || !_player.IsInitialized) return;

            float now = Time.unscaledTime;
            if (IsOwner && now >= _nextSend)
            {
                // Caps commands at 20 per second in unscaled time, so a zero timeScale does not
                // halt input.
                _nextSend = now + 0.05f;
                Vector2 input = _player.ReadMovement();
                if (IsServer) AcceptCommand(input);
                else MoveRpc(input);
            }

            // Network ownership is an explicit local/remote decision. A missing
            // command stops movement and never falls back to local keyboard input.
            if (IsServer && now - _lastCommand <= 0.25f)
                _player.Move(_movement, Time.deltaTime);
        }

        // Owner -> server movement command, declared by NGO RPC metadata.
        [Rpc(SendTo.Server, InvokePermission = RpcInvokePermission.Owner, Delivery = RpcDelivery.Unreliable)]
        private void MoveRpc(Vector2 command) { if (!RpcSent(nameof(MoveRpc), command)) AcceptCommand(command); }

        private void AcceptCommand(Vector2 command)
        {
            // NaN or infinite commands are dropped and the previous movement kept. Otherwise each
            // axis is clamped and then the length capped at 1: (3, -2) becomes (1, -1), then about
            // (0.707, -0.707).
            if (!float.IsFinite(command.x) || !float.IsFinite(command.y)) return;
            command.x = Mathf.Clamp(command.x, -1f, 1f);
            command.y = Mathf.Clamp(command.y, -1f, 1f);
            _movement = Vector2.ClampMagnitude(command, 1f);
            // The server keeps moving only while this stamp is at most 0.25 seconds old, so a
            // silent owner stops after that.
            _lastCommand = Time.unscaledTime;
        }
    }
}
