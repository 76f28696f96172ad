using System;

namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// Ranges for a special order: how many item types it asks from the storage and from elsewhere,
	/// and how many units of each. Maximums are inclusive.
	/// </summary>
	[Serializable]
	public class SpecialQuest
	{
		public int StorageItemMinTypeCount = 1;
		public int StorageItemMaxTypeCount = 2;
		public int OtherItemMinTypeCount;
		public int OtherItemMaxCount = 1;
		public int GoalItemMinCount = 5;
		public int GoalItemMaxCount = 10;
	}
}
