namespace Mimenia.SDK.UI
{
    /// <summary>
    /// The screen edges interface panels slide in from.
    /// </summary>
    public enum ScreenEdge
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
