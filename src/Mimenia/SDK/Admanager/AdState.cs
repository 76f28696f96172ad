namespace Mimenia.SDK.Admanager
{
    /// <summary>
    /// Where an ad of the ad manager stands.
    /// </summary>
    public enum AdState
    {
        Idle,
        Loading,
        Ready,
        Showing
    }
}
