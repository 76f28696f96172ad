namespace Mimenia.SDK.Items
{
	/// <summary>
	/// How an item change is shown when PlayerItems plays its effect.
	/// </summary>
	public enum DisplayType
	{
		Normal,
		Drop,   // as the item category's DropEffect says (ItemDatabase.CategorySettings)
		Popup,  // in the ItemDropInterface window
		Hidden
	}
}
