namespace Mimenia.SDK.Utils
{
    /// <summary>
    /// The result of comparing two values.
    /// </summary>
    public enum CompareResult
    {
        Less,
        Equal,
        Greater
    }
}
