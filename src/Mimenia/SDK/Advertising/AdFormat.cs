namespace Mimenia.SDK.Advertising
{
    /// <summary>
    /// The kinds of ads the game can show.
    /// </summary>
    public enum AdFormat
    {
        Banner,
        Interstitial,
        RewardedVideo
    }
}
