namespace Mimenia.SDK.Localization
{
    /// <summary>
    /// How a localized text is cased.
    /// </summary>
    public enum TextCase
    {
        AsIs,
        Capital,
        Upper
    }
}
