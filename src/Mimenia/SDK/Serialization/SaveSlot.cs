namespace Mimenia.SDK.Serialization
{
    /// <summary>
    /// The save files of a player.
    /// </summary>
    public enum SaveSlot
    {
        Main,
        Backup
    }
}
