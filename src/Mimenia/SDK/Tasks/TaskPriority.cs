namespace Mimenia.SDK.Tasks
{
    /// <summary>
    /// The order in which background tasks run.
    /// </summary>
    public enum TaskPriority
    {
        Low,
        Normal,
        High
    }
}
