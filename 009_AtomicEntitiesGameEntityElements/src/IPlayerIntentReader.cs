/*
 * Builds a PlayerIntent from input, given the up vector to use.
 */
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public interface IPlayerIntentReader
    {
        PlayerIntent GetPlayerIntent(Vector3 up);
    }
}
