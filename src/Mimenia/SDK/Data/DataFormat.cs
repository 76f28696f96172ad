namespace Mimenia.SDK.Data
{
    /// <summary>
    /// How stored data is written.
    /// </summary>
    public enum DataFormat
    {
        Json,
        Binary
    }
}
