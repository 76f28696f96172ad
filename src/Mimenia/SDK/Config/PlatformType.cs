namespace Mimenia.SDK.Config
{
    /// <summary>
    /// The store a build is made for.
    /// </summary>
    public enum PlatformType
    {
        GOOGLE,
        AMAZON,
        BAZAAR,
        IOS,
        WEB
    }
}
