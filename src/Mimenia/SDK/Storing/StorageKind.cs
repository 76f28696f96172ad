namespace Mimenia.SDK.Storing
{
    /// <summary>
    /// The stores items can be kept in.
    /// </summary>
    public enum StorageKind
    {
        Warehouse,
        Barn
    }
}
