namespace Mimenia.SDK.Resources
{
    /// <summary>
    /// The kinds of loadable game resources.
    /// </summary>
    public enum ResourceKind
    {
        Prefab,
        Sprite,
        Text
    }
}
