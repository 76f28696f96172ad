using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;

namespace Mimenia.SDK
{
	// Levels of the player's own game. Experience is an item that only grows; reaching a level takes the sum
	// of Player.LevelExperience over the levels before it. Each level reached has a basic reward of coins and
	// gems, taken when the level-up window closes.
	public static class PlayerExperience
	{
		private const int MaxLevel = 1000;

		public static event Action LevelUpEvent;

		// Experience needed to go from _level to the next one; 0 when there is no next level.
		public static int ExperienceToNext(int _level)
		{
			var player = Player.Current;
			if (player == null || _level >= MaxLevel)
				return 0;
			return Math.Max(0, Mathf.RoundToInt(player.LevelExperience.Evaluate(new Expression.Arg("L", _level))));
		}

		public static int LevelForExperience(int _experience)
		{
			int level = 1;
			int need;
			while ((need = ExperienceToNext(level)) > 0 && _experience >= need)
			{
				_experience -= need;
				level++;
			}
			return level;
		}

		public static List<Item> BasicReward(int _level)
		{
			var result = new List<Item>();
			var player = Player.Current;
			if (player == null)
				return result;
			var level = new Expression.Arg("L", _level);
			int coins = Mathf.RoundToInt(player.LevelCoins.Evaluate(level));
			int gems = Mathf.RoundToInt(player.LevelGems.Evaluate(level));
			if (coins > 0)
				result.Add(new Item(ItemDatabase.instance.basicCurrencyId, coins));
			if (gems > 0)
				result.Add(new Item(ItemDatabase.instance.bankCurrencyId, gems));
			return result;
		}

		// Gives the rewards of every level reached since the last time, then lets the game go on from the
		// level-up (Player.OnLevelUpAnimation).
		public static void TakeLevelReward()
		{
			var player = Player.Current;
			if (player == null || !player.Loaded)
				return;
			var rewards = new List<Item>();
			for (int level = player.RewardedLevel + 1; level <= player.level; level++)
				rewards.AddRange(BasicReward(level));
			player.RewardedLevel = player.level;
			if (rewards.Count > 0)
				player.Items.AddItems(rewards, null, StatisticTag.BONUS, ProcessMethod.NoCheck, DisplayType.Normal);
			player.LevelUpShown();
		}

		internal static void RaiseLevelUp()
		{
			if (LevelUpEvent != null)
				LevelUpEvent();
		}
	}
}
