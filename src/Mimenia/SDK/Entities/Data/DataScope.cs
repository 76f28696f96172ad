namespace Mimenia.SDK.Entities.Data
{
    /// <summary>
    /// Whether a component value belongs to the entity type or to one entity.
    /// </summary>
    public enum DataScope
    {
        Global,
        Local
    }
}
