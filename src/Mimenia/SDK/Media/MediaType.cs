namespace Mimenia.SDK.Media
{
    /// <summary>
    /// The kinds of media a link or banner can hold.
    /// </summary>
    public enum MediaType
    {
        Image,
        Video,
        Audio
    }
}
