namespace Mimenia.SDK.Assets
{
    /// <summary>
    /// Where an asset is loaded from.
    /// </summary>
    public enum AssetSource
    {
        Resources,
        Bundle,
        Remote
    }
}
