using System;
using System.Collections.Generic;

namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// Quest generators (TaskData) and, per quest type, the formulas TaskData.Generate uses to size
	/// the tasks and rewards of a generated quest.
	/// </summary>
	public class TaskDatabase : Database
	{
		static TaskDatabase _instance;

		public List<CategorySettings> Settings = new List<CategorySettings>();

		public static TaskDatabase instance
		{
			get
			{
				if (_instance == null)
					_instance = UnityEngine.Object.FindObjectOfType<TaskDatabase>();
				return _instance;
			}
		}

		public new TaskData this[int id]
		{
			get { return base[id] as TaskData; }
		}

		/// <summary>
		/// The entries as TaskData; the stored list is the base one.
		/// </summary>
		public new IEnumerable<TaskData> entries
		{
			get
			{
				foreach (var entry in base.entries)
					yield return (TaskData)entry;
			}
		}

		public List<DatabaseEntry> GetByCategory(QuestType _category)
		{
			return base.entries.FindAll(e => ((TaskData)e).Category == _category);
		}

		public override string GetCategory(byte _index)
		{
			return ((QuestType)_index).ToString();
		}

		#region InnerClasses
		/// <summary>
		/// Every formula sees the generator's arguments, R (one random value per quest) and L (the
		/// player level). Item formulas also see l, P, E and C (the item's level, price, experience
		/// and owned count), W the group weight, S and SF the entry size and the quest's total
		/// size, and PF the quest price. An empty formula is undefined.
		/// </summary>
		[Serializable]
		public class CategorySettings
		{
			public QuestType Category;

			public Expression TaskPrice = new Expression("50 * L");
			public Expression TaskSize = new Expression("3");
			public Expression TaskPositionsMax = new Expression("3");
			// Undefined: the group weight is used.
			public Expression TaskWeightFormula = new Expression();
			// The default is the item's share of the quest price by size.
			public Expression TaskItemCount = new Expression("PF * S / (SF * P)");
			// Chance of an item reward besides the currencies; P is the basic currency reward.
			public Expression ItemDropProbability = new Expression("0.3");

			public Expression RewardSize = new Expression("1");
			public Expression RewardPositionsMax = new Expression("1");
			public Expression RewardWeightFormula = new Expression();
			public Expression RewardItemCount = new Expression("1");

			// Undefined: an entry costs the item's BasicPrice.
			public Expression TaskPositionPrice = new Expression();
			public Expression RewardPositionPrice = new Expression();

			public List<CurrencyReward> CurrencyRewards = new List<CurrencyReward>();
		}

		/// <summary>
		/// A currency paid for every generated quest; PriceFormula is summed over its tasks.
		/// </summary>
		[Serializable]
		public class CurrencyReward
		{
			public int Type;
			public Expression PriceFormula = new Expression("P * C");
			public QuestRewardVisibility Visibility;
		}
		#endregion
	}
}
