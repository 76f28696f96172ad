namespace Mimenia.SDK.Analytic
{
    /// <summary>
    /// The groups of analytics events.
    /// </summary>
    public enum AnalyticEventType
    {
        Purchase,
        LevelUp,
        Tutorial,
        Spend
    }
}
