namespace Mimenia.SDK.Actions
{
    /// <summary>
    /// How an action of a scripted sequence ended.
    /// </summary>
    public enum ActionResult
    {
        Done,
        Cancelled,
        Failed
    }
}
