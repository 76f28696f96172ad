namespace Mimenia.SDK.Effects
{
    /// <summary>
    /// Where a visual effect is shown.
    /// </summary>
    public enum EffectLayer
    {
        World,
        Interface
    }
}
