/*
 * An action competing for player intent: ranked by ActionPriority, refreshed by UpdateIntent,
 * tested with CanActionHandle and run by ActionExecute.
 */
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public interface IPlayerIntentCandidate
    {
        int ActionPriority { get; }
        void UpdateIntent(in PlayerIntent intent, float deltaTime);
        bool CanActionHandle(in PlayerIntent intent, float deltaTime);
        void ActionExecute(in PlayerIntent intent, float deltaTime);
    }
}
