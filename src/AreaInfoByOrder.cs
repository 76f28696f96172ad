/*
 * Supplies the level and population requirements, price and reward for unlocking an area. The
 * values come from an ordered table, and the row is picked by how many areas the player has
 * unlocked beyond the default ones. In each method a per-area value wins over the table row when
 * it is set. For level and population that means a positive number. For price and reward it means
 * a non-empty custom list.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;

public class AreaInfoByOrder : AreaInfoController
{
	[HideInPlay] public int AreasUnlocked;	
	public StringLocale PopulationNeedTag = "population_need";
	public StringLocale LevelNeededTag = "Level_needed";
	public UnlockInfo[] OrderedInfo = new UnlockInfo[1];

	public UnlockInfo CurrentInfo
	{
		// The row index counts only the extra unlocks. For example, with 5 areas unlocked and 2 of
		// them unlocked by default, row 3 is read.
		get { return OrderedInfo.GetClamped(AreaManager.instance.AreasUnlocked.Count - AreaManager.instance.UnlockedByDefaultCount); }
	}

	public override string GetAreaUnlockable(Area _area)
	{
		// A null result means nothing blocks the unlock, so a missing table row also reports the
		// area as unlockable.
		if (CurrentInfo == null) return null;
		int level = _area.Level > 0 ? _area.Level : CurrentInfo.Level;
		// Level is checked before population, so a player short on both sees only the level
		// message.
		if (Player.Current.level < level) return Language.Get(LevelNeededTag.Tag, level.ToString());
		int population = _area.Population > 0 ? _area.Population : CurrentInfo.Population;
		if (Player.Current.Population.Value < population)
		{
			// Besides reporting the missing population, this opens the shop on its city category.
			ShopWindow.instance.Open();
			ShopWindow.instance.changeCategory(EntityCategory.CITY);
			return Language.Get(PopulationNeedTag.Tag, population.ToString());
		}
		return null;
	}

	public override List<Item> GetAreaPrice(Area _area, List<Item> _customPrice)
	{
		if (CurrentInfo == null) return new List<Item>();
		// An empty custom list is treated as unset and falls back to the table price.
		return _customPrice.Count > 0 ? _customPrice : CurrentInfo.Price;
	}

	public override List<Item> GetAreaReward(Area _area, List<Item> _customReward)
	{
		if (CurrentInfo == null) return new List<Item>();
		return _customReward.Count > 0 ? _customReward : CurrentInfo.Rewards;
	}

	[System.Serializable]
	public class UnlockInfo
	{
		public int Level = 0;
		public int Population = 0;
		public List<Item> Price = new List<Item>();
		public List<Item> Rewards = new List<Item>();
	}
}
