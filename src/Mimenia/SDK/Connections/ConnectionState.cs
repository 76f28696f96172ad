namespace Mimenia.SDK.Connections
{
    /// <summary>
    /// The state of the connection to the game server.
    /// </summary>
    public enum ConnectionState
    {
        Offline,
        Connecting,
        Online
    }
}
