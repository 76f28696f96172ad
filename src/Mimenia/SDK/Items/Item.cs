using System;
using UnityEngine;

namespace Mimenia.SDK.Items
{
	/// <summary>
	/// An amount of one item type: the id of its ItemData and a count. Serialized as {"i", "c"}.
	/// </summary>
	[Serializable]
	public class Item
	{
		public int id = -1;
		[SerializeField]
		int count;
		[NonSerialized]
		ItemData data;

		public Item()
		{
		}

		public Item(int _id, int _count)
		{
			id = _id;
			count = _count;
		}

		public Item(ItemData _data, int _count)
		{
			Data = _data;
			count = _count;
		}

		public Item(Item _item) : this(_item.id, _item.count)
		{
			data = _item.data;
		}

		public Item(JsonObject _data) : this(_data.Get("i", -1), _data.Get("c", 0))
		{
		}

		public ItemAmount Count
		{
			get { return count; }
			set { count = value; }
		}

		/// <summary>
		/// Looked up in ItemDatabase by id and cached until the id changes.
		/// </summary>
		public ItemData Data
		{
			get
			{
				if (data == null || data.id != id)
					data = id >= 0 && ItemDatabase.instance != null ? ItemDatabase.instance[id] : null;
				return data;
			}
			set
			{
				data = value;
				id = value != null ? value.id : -1;
			}
		}

		public string name
		{
			get { return Data != null ? Data.name : string.Empty; }
		}

		public ItemCategory Category
		{
			get { return Data != null ? Data.Category : ItemCategory.None; }
		}

		public virtual JsonObject Serialize()
		{
			var result = new JsonObject();
			result["i"] = id;
			result["c"] = count;
			return result;
		}

		/// <summary>
		/// Adds the counts and keeps the left item's type; a null side counts as nothing.
		/// </summary>
		public static Item operator +(Item _a, Item _b)
		{
			if (_a == null)
				return _b == null ? null : new Item(_b);
			return new Item(_a.id, _a.count + (_b != null ? _b.count : 0));
		}

		public override string ToString()
		{
			return name + " x " + count;
		}
	}
}
