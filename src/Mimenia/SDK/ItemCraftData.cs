using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;

namespace Mimenia.SDK
{
	// A recipe: Components are spent to make Item in Time seconds; it is available from Level on.
	[Serializable]
	public class ItemCraftData
	{
		public Item Item;
		public List<Item> Components = new List<Item>();
		public int Level;
		public int Time;

		public ItemCraftData()
		{
		}

		// One unit of the item, made from nothing; available from the item's own level.
		public ItemCraftData(ItemData _data)
		{
			Item = new Item(_data, 1);
			Level = _data.Level;
		}
	}
}
