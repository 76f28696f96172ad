namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Marks the per-entity-type settings of a component.
    /// </summary>
    public interface iComponentSettings
    {
    }
}
