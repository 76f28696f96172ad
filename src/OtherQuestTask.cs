/*
 * Holds one requested item with its rewards and state, and converts it to and from a JSON object
 * with the keys "i" for the item, "r" for the reward list and "s" for the state as an integer.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;

// One line of a delivery order: the goods asked for and what loading them pays.
public class OtherQuestTask
{
	public static class EState
	{
		// The goods are not at hand yet.
		public const OtherQuestState NOT_READY = OtherQuestState.active;
	}

	public readonly Item Item;
	public readonly Item[] Rewards;

	public OtherQuestInfo Quest { get; internal set; }

	public OtherQuestState State { get; internal set; }

	public OtherQuestTask(OtherQuestInfo _quest, Item _require, Item[] _reward)
	{
		Quest = _quest;
		Item = _require;
		// Rewards is never null, so Serialize and RewardItems can iterate it without a check.
		Rewards = _reward ?? new Item[0];
		State = OtherQuestState.active;
	}

	public IEnumerable<Item> RewardItems
	{
		get { return Rewards; }
	}

	public JsonObject Serialize()
	{
		JsonArray reward = new JsonArray(Rewards.Length);
		foreach (Item item in Rewards)
			reward.Add(item.Serialize());
		return new JsonObject { { "i", Item.Serialize() }, { "r", reward }, { "s", (int)State } };
	}

	public static OtherQuestTask Deserialize(OtherQuestInfo _quest, JsonObject _data)
	{
		JsonObject item = JSONHelper.Get<JsonObject>(_data, "i");
		// Without the required item, the task is dropped by returning null; reward entries that
		// are not objects are skipped.
		if (item == null)
			return null;
		List<Item> reward = new List<Item>();
		JsonArray rewards = JSONHelper.Get<JsonArray>(_data, "r");
		if (rewards != null)
			foreach (object r in rewards)
				if (r is JsonObject)
					reward.Add(new Item((JsonObject)r));
		OtherQuestTask task = new OtherQuestTask(_quest, new Item(item), reward.ToArray());
		// A missing "s" reads as 0, cast to the state enum.
		task.State = (OtherQuestState)JSONHelper.Get(_data, "s", 0);
		return task;
	}
}
