/*
 * Collects intent candidates, forwards intent updates, picks one candidate through TryResolve, and
 * lets a candidate be locked or unlocked.
 */
namespace AtomicEntities.GameEntity.Elements
{
    public interface IPlayerIntentResolver
    {
        void Add(IPlayerIntentCandidate candidate);
        void UpdateIntent(in PlayerIntent intent, float deltaTime);
        bool TryResolve(in PlayerIntent intent, out IPlayerIntentCandidate candidate, float deltaTime);
        void Lock(IPlayerIntentCandidate action);
        void Unlock(IPlayerIntentCandidate action);
    }
}
