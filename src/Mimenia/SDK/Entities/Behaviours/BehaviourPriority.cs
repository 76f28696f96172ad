namespace Mimenia.SDK.Entities.Behaviours
{
    /// <summary>
    /// The order in which entity behaviours get a turn.
    /// </summary>
    public enum BehaviourPriority
    {
        Low,
        Normal,
        High
    }
}
