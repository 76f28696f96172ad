using System;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using UnityEngine;

// Gem prices of speed-ups and of coins.
public static class GamePricing
{
	// One gem buys this many seconds of waiting; a started block costs a whole gem.
	public const int SecondsPerGem = 300;

	private static int PriceForSeconds(int _secondsLeft)
	{
		if (_secondsLeft <= 0)
			return 0;
		return Mathf.Max(1, Mathf.CeilToInt(_secondsLeft / (float)SecondsPerGem));
	}

	public static int SpeedUpPrice(long _endTimestamp)
	{
		return PriceForSeconds((int)Math.Max(0L, Math.Min(int.MaxValue, _endTimestamp - Clocks.time)));
	}

	// Order quests wait on the board until their timestamp; the type does not change the rate.
	public static int SpeedUpPrice(QuestType _type, long _endTimestamp)
	{
		return SpeedUpPrice(_endTimestamp);
	}

	public static int SpeedUpPrice(EntityJob _job)
	{
		return _job != null ? PriceForSeconds(_job.Timer) : 0;
	}

	// Coins are converted at the bank rate and rounded up to whole gems.
	public static int CoinPrice(int _coins)
	{
		if (_coins <= 0)
			return 0;
		return Mathf.CeilToInt(ItemDatabase.instance.SoftToHard * _coins);
	}
}
