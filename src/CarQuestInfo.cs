/*
 * Wraps an OtherQuestInfo, whose tasks each name a required item and some reward items, and adds
 * an order number, a name and two flags. Rewards are summed across all tasks for the current
 * player's coin or experience item id. Readiness compares each task's required count with what the
 * current player holds. Serialize nests the task info under "t", and Deserialize replaces info
 * with one built from that array.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;

// A delivery order for the car: the goods it takes and the coins and experience it brings.
public class CarQuestInfo
{
	public int Number { get; set; }
	public string Name;
	public bool IsPremade;
	public bool IsSpecialQuest;

	private OtherQuestInfo info;

	public CarQuestInfo() : this(new OtherQuestInfo(null))
	{
	}

	public CarQuestInfo(OtherQuestInfo _info)
	{
		// A null argument is replaced, so neither constructor leaves info null.
		info = _info ?? new OtherQuestInfo(null);
	}

	public OtherQuestInfo Info
	{
		get { return info; }
	}

	public OtherQuestTask[] tasks
	{
		get { return info.tasks; }
	}

	public int GetCoinReward()
	{
		return RewardOf(Player.Current.Items.Coins.id);
	}

	public int GetExpReward()
	{
		return RewardOf(Player.Current.Items.Experience.id);
	}

	private int RewardOf(int _itemId)
	{
		int sum = 0;
		foreach (OtherQuestTask task in tasks)
			if (task != null)
				foreach (Item item in task.RewardItems)
					if (item != null && item.id == _itemId)
						sum += (int)item.Count;
		return sum;
	}

	// The player holds all the goods.
	public bool IsReady()
	{
		// An order with no tasks is never ready.
		if (tasks.Length == 0)
			return false;
		foreach (OtherQuestTask task in tasks)
			if (task != null && Player.Current.Items.ItemCount(task.Item.id) < (int)task.Item.Count)
				return false;
		return true;
	}

	public List<Item> NeededItemQuest()
	{
		List<Item> items = new List<Item>(tasks.Length);
		foreach (OtherQuestTask task in tasks)
			if (task != null)
				items.Add(new Item(task.Item.id, (int)task.Item.Count));
		return items;
	}

	public JsonObject Serialize()
	{
		return new JsonObject
		{
			{ "n", Number },
			{ "nm", Name ?? string.Empty },
			{ "p", IsPremade },
			{ "sp", IsSpecialQuest },
			{ "t", info.Serialize() }
		};
	}

	public void Deserialize(JsonObject _data)
	{
		Number = JSONHelper.Get(_data, "n", 0);
		Name = JSONHelper.Get(_data, "nm", string.Empty);
		IsPremade = JSONHelper.Get(_data, "p", false);
		IsSpecialQuest = JSONHelper.Get(_data, "sp", false);
		info = OtherQuestInfo.Deserialize(JSONHelper.Get<JsonArray>(_data, "t"));
	}
}
