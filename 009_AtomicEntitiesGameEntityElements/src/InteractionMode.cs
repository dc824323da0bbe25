/*
 * Two interaction styles; Press is the zero default.
 */
namespace AtomicEntities.GameEntity.Elements
{
    public enum InteractionMode
    {
        Press,  
        Hold    
    }
}
