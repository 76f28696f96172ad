namespace Mimenia.SDKExtension.Game.Widget
{
    /// <summary>
    /// Whether a widget is on the screen.
    /// </summary>
    public enum WidgetState
    {
        Hidden,
        Shown
    }
}
