namespace AtomicEntities.GameEntity.Elements
{
    public enum AiRole
    {
        None,
    }
}
