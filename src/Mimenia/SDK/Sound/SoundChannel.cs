namespace Mimenia.SDK.Sound
{
    /// <summary>
    /// The volume channels of the game's sound.
    /// </summary>
    public enum SoundChannel
    {
        Music,
        Effects,
        Ambient
    }
}
