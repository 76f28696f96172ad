namespace Mimenia.SDK.Skins
{
    /// <summary>
    /// The looks a building or unit can have.
    /// </summary>
    public enum SkinKind
    {
        Default,
        Festive
    }
}
