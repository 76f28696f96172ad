namespace Mimenia.SDK.VideoAd
{
    /// <summary>
    /// How a video ad ended.
    /// </summary>
    public enum VideoAdResult
    {
        Finished,
        Skipped,
        Failed
    }
}
