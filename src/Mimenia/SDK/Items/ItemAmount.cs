using System;

namespace Mimenia.SDK.Items
{
	/// <summary>
	/// The count of an Item. It converts to and from int both ways, so it reads and writes as a
	/// plain number.
	/// </summary>
	[Serializable]
	public struct ItemAmount
	{
		public int count;

		public ItemAmount(int _count)
		{
			count = _count;
		}

		public static implicit operator int(ItemAmount _amount)
		{
			return _amount.count;
		}

		public static implicit operator ItemAmount(int _count)
		{
			return new ItemAmount(_count);
		}

		public override string ToString()
		{
			return count.ToString();
		}
	}
}
