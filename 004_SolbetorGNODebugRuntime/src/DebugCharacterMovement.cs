/*
 * Moves and turns a transform on the XZ plane from a 2D command, keeping X and Z within -18 to 18.
 * Move does nothing until Initialize supplies the transform and speed, and Dispose clears them so
 * later moves return early.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace Solbetor.GNO.DebugRuntime
{
public sealed class DebugCharacterMovement : IGameEntityBehaviour, IGameEntityDispose
{
    private readonly IGameEntity _entity;
    private Transform _root;
    private float _speed;

    internal DebugCharacterMovement(IGameEntity entity)
    {
        _entity = entity;
    }

    internal void Initialize(Transform movementRoot, float speed)
    {
        _root = movementRoot;
        _speed = speed;
    }

    internal void Move(Vector2 command, float deltaTime)
    {
        if (!_entity.Enabled || _root == null)
        {
            return;
        }

        var direction = new Vector3(command.x, 0f, command.y);
        var next = _root.position + direction * (_speed * deltaTime);
        next.x = Mathf.Clamp(next.x, -18f, 18f);
        next.z = Mathf.Clamp(next.z, -18f, 18f);
        _root.position = next;

        // Skips turning for a near-zero command, since LookRotation would have no direction to
        // face.
        if (direction.sqrMagnitude > 0.0001f)
        {
            _root.rotation = Quaternion.LookRotation(direction, Vector3.up);
        }
    }

    public void Dispose(IGameEntity entity)
    {
        _root = null;
        _speed = 0f;
    }
}
}
