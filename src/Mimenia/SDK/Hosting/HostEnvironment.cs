namespace Mimenia.SDK.Hosting
{
    /// <summary>
    /// The game server a build talks to.
    /// </summary>
    public enum HostEnvironment
    {
        Production,
        Staging,
        Local
    }
}
