using System;
using UnityEngine;

namespace Mimenia.SDK.Items
{
	/// <summary>
	/// An item type with a fractional count, such as a reward per click; scale it, then Round it
	/// into an Item.
	/// </summary>
	[Serializable]
	public class ItemFloat
	{
		public int id = -1;
		public float Count;

		public ItemFloat()
		{
		}

		public ItemFloat(int _id, float _count)
		{
			id = _id;
			Count = _count;
		}

		public static ItemFloat operator *(ItemFloat _item, int _factor)
		{
			return new ItemFloat(_item.id, _item.Count * _factor);
		}

		public Item Round()
		{
			return new Item(id, Mathf.RoundToInt(Count));
		}
	}
}
