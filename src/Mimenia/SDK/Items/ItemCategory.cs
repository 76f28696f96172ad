namespace Mimenia.SDK.Items
{
	/// <summary>
	/// Stored as a byte; the value is also the index of the category's settings in
	/// ItemDatabase.categorySettings. Order matters: Payment prices categories after Decor in gems
	/// per unit, and UIItemHInt hides categories up to Produceable | Unique.
	/// </summary>
	public enum ItemCategory : byte
	{
		None,
		Produceable,
		Currency,
		Unique,
		Resource,
		Tool,
		Decor,
		Unknown
	}
}
