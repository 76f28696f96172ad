using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;

// A goal in levels: each level asks for more of the same count (items gained, or quests of a
// type completed) and pays its reward when claimed.
[Serializable]
public class Achievement
{
	[Serializable]
	public class Level
	{
		public int goal;
		public Item reward;
	}

	// Claimable ones first, then those under way, then the finished; by name within each.
	public static readonly Comparison<Achievement> compare = (a, b) =>
	{
		int order = Rank(a).CompareTo(Rank(b));
		return order != 0 ? order : string.CompareOrdinal(a.name, b.name);
	};

	public string name;
	// The item whose gains count, or -1.
	public int ItemId = -1;
	// Counts completed quests of QuestKind instead of items.
	public bool CountsQuests;
	public QuestType QuestKind;
	public List<Level> levels = new List<Level>();

	[NonSerialized]
	public int level;
	[NonSerialized]
	public float progress;

	public float maxProgress
	{
		get { return levels.Count == 0 ? 0f : levels[Math.Min(level, levels.Count - 1)].goal; }
	}

	public bool RewardDone
	{
		get { return level >= levels.Count; }
	}

	// The current level's goal is reached.
	public bool done
	{
		get { return !RewardDone && progress >= maxProgress; }
	}

	private static int Rank(Achievement _a)
	{
		return _a.done ? 0 : _a.RewardDone ? 2 : 1;
	}

	// Pays the reached level and moves on to the next.
	public void GetReward()
	{
		if (!done)
			return;
		Item reward = levels[level].reward;
		if (reward != null && Player.Current != null &&
		    !Player.Current.Items.AddItem(new Item(reward.id, (int)reward.Count), null, StatisticTag.Bonus, ProcessMethod.NoCheck))
			return;
		level++;
	}
}
