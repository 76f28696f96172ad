/*
 * Generates quests for one task category. Request items are picked from weighted lists within the
 * size and count limits set by the category settings, and their counts are set so that the quest's
 * value follows a price budget. Currency rewards, and item rewards on a random drop, are then
 * added. A weighted list turns item groups into contiguous cumulative weight ranges that a binary
 * search samples, and each pick removes its item and counts against its group's cap. Parsed
 * default lists and per-formula item weights are cached, and global item-change and build events
 * reset the parts they affect.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Plugins;

[Serializable]
public class TaskData : DatabaseEntry
{
	/// <summary>
	/// Request picks are filtered by whether the player can produce the item at their level, while
	/// reward picks below skip that level check.
	/// </summary>
	public TaskData.WeightedList RequestList = new TaskData.WeightedList() {
		CheckItemLevels = true
	};

	public TaskData.WeightedList RewardList = new TaskData.WeightedList() {
		CheckItemLevels = false
	};

	public bool skipPremades;

	public List<PremadeQuest> PremadeQuests = new List<PremadeQuest>();

	public int PremadeQuestMaxID = -1;

	/// <summary>
	/// Entry arguments placed first in the argument array that every Generate call builds.
	/// </summary>
	public List<Expression.Arg> Arguments = new List<Expression.Arg>();

	[UnityEngine.SerializeField]
	private QuestType category;

	/// <summary>
	/// Runs once for the type, so each global handler is subscribed once and stays subscribed for
	/// the rest of the run.
	/// </summary>
	static TaskData()
	{
		Mimenia.SDK.Items.PlayerItems.ItemsUpdatedEventGlobal += delegate(Player _player, int _id, int _count, StatisticTag _tag) {
			// A change in held item counts resets that item's cached weight to -1 in every formula
			// cache, because weight formulas read the held count C; the next CalculateWeight
			// evaluates it again.
			foreach (var dictionaryPair in weightCaches)
				if (dictionaryPair.Value.IsInRange(_id))
					dictionaryPair.Value[_id] = -1;
		};
		EntityBuilder.OnGlobalBuilt += delegate(EntityBase entityBase, bool isSuccess) {
			// Raised on any entity build; ParseListCached reads it to drop the default list of a
			// list that checks current producibility.
			NewBuilding = true;
		};
	}

	/// <summary>
	/// Maps a weight formula to an array indexed by item id, where -1 marks a weight not yet
	/// computed.
	/// </summary>
	private static Dictionary<Expression, float[]> weightCaches = new Dictionary<Expression, float[]>();

	/// <summary>
	/// Formula variables for a concrete item stack: here C is the stack's own count, unlike the
	/// ItemData overload below, where C is how many the current player holds.
	/// </summary>
	private static Expression.Arg[] GetItemInfo(Mimenia.SDK.Items.Item _item)
	{
		return new Expression.Arg[] {
			new Expression.Arg("l", _item.Data.Level),
			new Expression.Arg("L", Player.Current.level),
			new Expression.Arg("P", _item.Data.BasicPrice),
			new Expression.Arg("E", _item.Data.ExpOnUse),
			new Expression.Arg("C", _item.Count)
		};
	}

	private static Expression.Arg[] GetItemInfo(ItemData _item)
	{
		return new Expression.Arg[] {
			new Expression.Arg("l", _item.Level),
			new Expression.Arg("L", Player.Current.level),
			new Expression.Arg("P", _item.BasicPrice),
			new Expression.Arg("E", _item.ExpOnUse),
			new Expression.Arg("C", Player.Current.Items.ItemCount(_item.id))
		};
	}

	/// <summary>
	/// Evaluates the formula with its saved arguments, the group's arguments, the item variables
	/// and then any extra lists, in that order, and rounds to the nearest int, so 4.6 gives 5. A
	/// null params array adds no slots.
	/// </summary>
	public static int CalculateForItem(Expression _formula, Mimenia.SDK.Items.Item _item, WeightedItemBase _group, params IList<Expression.Arg>[] _additionalArguments)
	{
		var arguments = new IList<Expression.Arg>[3 + (_additionalArguments != null
			? _additionalArguments.Length
			: 0)];
		arguments[0] = _formula.SavedArguments;
		arguments[1] = _group.Arguments;
		arguments[2] = GetItemInfo(_item);
		if (_additionalArguments != null)
			for (int i = _additionalArguments.Length - 1; i >= 0; i--)
				arguments[3 + i] = _additionalArguments[i];
		return Mathf.RoundToInt((float)_formula.Evaluate(arguments));
	}

	public static int CalculateForItem(Expression _formula, ItemData _item, WeightedItemBase _group, params IList<Expression.Arg>[] _additionalArguments)
	{
		var arguments = new IList<Expression.Arg>[3 + (_additionalArguments != null
			? _additionalArguments.Length
			: 0)];
		arguments[0] = _formula.SavedArguments;
		arguments[1] = _group.Arguments;
		arguments[2] = GetItemInfo(_item);
		if (_additionalArguments != null)
			for (int i = _additionalArguments.Length - 1; i >= 0; i--)
				arguments[3 + i] = _additionalArguments[i];
		return Mathf.RoundToInt((float)_formula.Evaluate(arguments));
	}

	/// <summary>
	/// Same as above, but without item variables.
	/// </summary>
	public static int Calculate(Expression _formula, WeightedItemBase _group, params IList<Expression.Arg>[] _additionalArguments)
	{
		var arguments = new IList<Expression.Arg>[2 + (_additionalArguments != null
			? _additionalArguments.Length
			: 0)];
		arguments[0] = _formula.SavedArguments;
		arguments[1] = _group.Arguments;
		if (_additionalArguments != null)
			for (int i = _additionalArguments.Length - 1; i >= 0; i--)
				arguments[2 + i] = _additionalArguments[i];
		return Mathf.RoundToInt((float)_formula.Evaluate(arguments));
	}

	/// <summary>
	/// Unrounded variant, used for settings such as price budget, size and drop chance; only the
	/// saved arguments and the extra lists are passed.
	/// </summary>
	public static float Calculate(Expression _formula, params IList<Expression.Arg>[] _additionalArguments)
	{
		var arguments = new IList<Expression.Arg>[1 + (_additionalArguments != null
			? _additionalArguments.Length
			: 0)];
		arguments[0] = _formula.SavedArguments;
		if (_additionalArguments != null)
			for (int i = _additionalArguments.Length - 1; i >= 0; i--)
				arguments[1 + i] = _additionalArguments[i];
		return (float)_formula.Evaluate(arguments);
	}

	/// <summary>
	/// Cached lookup keyed by formula and item id. The first call for a formula allocates an array
	/// with one slot per item id (maxID + 1), filled with -1. A stored value is returned only when
	/// it is zero or more, so a formula that evaluates negative runs again on every call. W is the
	/// group's base weight.
	/// </summary>
	public static float CalculateWeight(Expression _weightFormula, ItemData _item, WeightedItemBase _group)
	{
		float[] list;
		float weight;
		if (weightCaches.TryGetValue(_weightFormula, out list))
		{
			weight = list[_item.id];
			if (weight >= 0)
				return weight;
		} else
		{
			list = new float[ItemDatabase.instance.maxID + 1];
			for (int i = list.Length - 1; i >= 0; i--)
				list[i] = -1;
			weightCaches.Add(_weightFormula, list);
		}
		weight = (float)_weightFormula.Evaluate(
			_weightFormula.SavedArguments,
			_group.Arguments,
			new Expression.Arg[] {
				new Expression.Arg("W", _group.Weight),
				new Expression.Arg("l", _item.Level),
				new Expression.Arg("C", Player.Current.Items.ItemCount(_item.id)),
				new Expression.Arg("L", Player.Current.level)
			});
		list[_item.id] = weight;
		return weight;
	}

	/// <summary>
	/// Uncached variant, because the custom arguments can differ between calls.
	/// </summary>
	public static float CalculateWeight(Expression _weightFormula, ItemData _item, WeightedItemBase _group, Expression.Arg[] _additionalArguments)
	{
		float weight = (float)_weightFormula.Evaluate(
		                   _weightFormula.SavedArguments,
			_group.Arguments,
			_additionalArguments,
		                   new Expression.Arg[]
			{
				new Expression.Arg("W", _group.Weight),
				new Expression.Arg("l", _item.Level),
				new Expression.Arg("C", Player.Current.Items.ItemCount(_item.id)),
				new Expression.Arg("L", Player.Current.level)
			});
		return weight;
	}

	/// <summary>
	/// Set by any build, and cleared by the first ParseListCached that checks producibility and
	/// sees it set.
	/// </summary>
	public static bool NewBuilding
	{
		get;
		set;
	}

	/// <summary>
	/// Builds one quest holding all tasks and rewards. It returns null when a target item is given
	/// but is not on the parsed request list.
	/// </summary>
	public QuestInfo Generate(ItemData _targetItem = null, params Expression.Arg[] _customArguments)
	{
		return Generate(_targetItem, false, _customArguments);
	}

	/// <summary>
	/// Generates a list of quests, with each having one individual task instead of all combined into one.
	/// </summary>
	public List<QuestInfo> GenerateMulti(ItemData _targetItem = null, params Expression.Arg[] _customArguments)
	{
		var combinedQuest = Generate(_targetItem, true, _customArguments);
		// A target that is not on the request list gives no quest, and so no quests here.
		if (combinedQuest == null)
			return new List<QuestInfo>();
		// Each task becomes its own quest with the same state and type. Combined rewards hold one
		// section per task, separated by null entries. rewardIndex walks forward and stops after
		// consuming a separator, so rewards [a, b, null, c] give task 0 a and b, and task 1 c.
		var result = new List<QuestInfo>(combinedQuest.tasks.Count);
		var rewardIndex = 0;
		for (var i = 0; i < combinedQuest.tasks.Count; i++)
		{
			var quest = new QuestInfo();
			quest.state = combinedQuest.state;
			quest.type = combinedQuest.type;
			quest.tasks.Add(combinedQuest.tasks[i]);
			while (rewardIndex < combinedQuest.rewards.Count)
			{
				var reward = combinedQuest.rewards[rewardIndex++];
				if (reward == null)
					break;
				quest.rewards.Add(reward);
			}
			result.Add(quest);
		}
		return result;
	}

	/// <summary>
	/// Picks request items and sizes their counts from the category's price and size formulas. It
	/// then adds currency rewards and, on a random drop, item rewards. With _separateTasks each
	/// task gets its own reward section, and null entries in rewards separate the sections.
	/// </summary>
	private QuestInfo Generate(ItemData _targetItem = null, bool _separateTasks = false,
		params Expression.Arg[] _customArguments)
	{
		var result = new QuestInfo();
		result.state = QuestState.Active;
		result.type = Category;
		// Settings for this entry's category in the owning database; every formula below comes
		// from them.
		var settings = ((TaskDatabase)Owner).Settings.Find(t => t.Category == Category);

		var rndArg = new Expression.Arg("R", UnityEngine.Random.value);
		// Argument order is entry arguments, then custom arguments, then R (one random value
		// shared by the whole quest) and L; the +2 reserves those last two slots.
		var args = new Expression.Arg[Arguments.Count + (_customArguments != null
			? _customArguments.Length
			: 0) + 2];
		var index = 0;
		foreach (var arg in Arguments)
			args[index++] = arg;
		if (_customArguments != null)
			foreach (var arg in _customArguments)
				args[index++] = arg;
		args[index++] = rndArg;
		args[index] = new Expression.Arg("L", Player.Current.level);

		// priceAll is the total price budget, passed as PF. sizeMax caps the summed group sizes of
		// the tasks, and taskEntriesMax caps how many tasks there are.
		var priceAll = Calculate(settings.TaskPrice, args);
		var sizeMax = Calculate(settings.TaskSize, args);
		var taskEntriesMax = Mathf.RoundToInt(Calculate(settings.TaskPositionsMax, args));
		var priceFactor = new Expression.Arg("PF", priceAll);

		var sizeCurrent = 0f;
		var taskList = new List<TempItem>();
		// ParseList returns a copy or a fresh list, so Use below can remove entries without
		// changing the cached list.
		var taskWeightedList = RequestList.ParseList(settings.TaskWeightFormula, _customArguments);
		if (_targetItem == null)
		{
			// Use removes each picked item, so the list shrinks until FindRandom returns null and
			// the loop always ends. A pick that would exceed sizeMax is dropped, and another is
			// tried.
			while (taskList.Count < taskEntriesMax)
			{
				var generatedItemSource = RequestList.FindRandom(taskWeightedList);
				if (generatedItemSource == null)
					break;
				taskWeightedList.Use(generatedItemSource);
				var t = sizeCurrent + generatedItemSource.SourceList.Size;
				if (t > sizeMax)
					continue;
				taskList.Add(new TempItem(generatedItemSource, settings));
				sizeCurrent = t;
			}
		}
		else
		{
			// A target item gets a single task, looked up in the parsed list so that the level and
			// weight filters still apply.
			var generatedItemSource = taskWeightedList.List.Find(t => t.Item == _targetItem);
			if (generatedItemSource != null)
			{
				taskList.Add(new TempItem(generatedItemSource, settings));
				sizeCurrent = generatedItemSource.SourceList.Size;
			}
			else
				return null;
		}
		// countPost is the count that gives this item its size share of the price budget: priceAll
		// 100, group size 1, sizeCurrent 2 and task price 10 give round(100*1/(2*10)) = 5.
		// countRaw is what the TaskItemCount formula returns, at least 1.
		for (int i = 0; i < taskList.Count; i++)
		{
			var itemData = taskList[i];
			var generatedItemSource = itemData.Source;
			var countPost = Mathf.Max(
				Mathf.RoundToInt(priceAll * generatedItemSource.SourceList.Size / (sizeCurrent * itemData.CalculatedPriceTask)), 1);
			var countRaw = Math.Max(1, CalculateForItem(
				settings.TaskItemCount,
				generatedItemSource.Item,
				generatedItemSource.SourceList,
				args,
				new Expression.Arg[] {
					priceFactor,
					new Expression.Arg("S", generatedItemSource.SourceList.Size),
					new Expression.Arg("SF", sizeCurrent),
					new Expression.Arg("P", itemData.CalculatedPriceTask)
				}));
			itemData.Item = new Mimenia.SDK.Items.Item(generatedItemSource.Item, countRaw);
			// When the formula's count differs, the total size grows by the relative overshoot:
			// raw 6 against 5 adds 1*(1/5), making SF 2.2. The earlier tasks are recounted with
			// the new SF, and later tasks read it directly.
			if (countRaw != countPost)
			{
				sizeCurrent += generatedItemSource.SourceList.Size * ((float)(countRaw - countPost) / countPost);
				for (int ii = i - 1; ii >= 0; ii--)
				{
					var idp = taskList[ii];
					idp.Item.Count = Math.Max(1, CalculateForItem(
						settings.TaskItemCount,
						idp.Source.Item,
						idp.Source.SourceList,
						args,
						new Expression.Arg[] {
							priceFactor,
							new Expression.Arg("S", idp.Source.SourceList.Size),
							new Expression.Arg("SF", sizeCurrent),
							new Expression.Arg("P", idp.CalculatedPriceTask)
						}));
				}
			}
		}
		// Each task asks the player to get the chosen item in its computed count.
		foreach (var item in taskList)
			result.tasks.Add(new QuestTask() {
				itemCount = item.Item.Count,
				itemID = item.Item.id,
				type = QuestTaskType.Items_Get
			});
		// Reward groups are one per task when tasks are separate, otherwise a single group holding
		// all tasks.
		List<TempItem>[] rewardableTasks;
		if (_separateTasks)
		{
			rewardableTasks = new List<TempItem>[taskList.Count];
			for (int i = taskList.Count - 1; i >= 0; i--)
				rewardableTasks[i] = new List<TempItem>() { taskList[i] };
		}
		else
		{
			rewardableTasks = new List<TempItem>[1];
			rewardableTasks[0] = taskList;
		}

		// One running total per configured currency, in settings order, indexed the same as
		// CurrencyRewards.
		var rewards = new Mimenia.SDK.Items.Item[settings.CurrencyRewards.Count];
		for (int i = rewards.Length - 1; i >= 0; i--)
			rewards[i] = new Mimenia.SDK.Items.Item(settings.CurrencyRewards[i].Type, 0);
		for (int iii = 0; iii < rewardableTasks.Length; iii++)
		{
			// Before every group except the first, a null separator goes into rewards and the
			// totals restart at zero; GenerateMulti splits on these separators.
			if (iii > 0)
			{
				result.rewards.Add(null);
				for (int i = rewards.Length - 1; i >= 0; i--)
					rewards[i].Count = 0;
			}
			var currentTaskList = rewardableTasks[iii];
			foreach (var itemData in currentTaskList)
			{
				// Each currency formula is evaluated per task through the Item overload, so C
				// there is the count the task requires.
				for (int i = rewards.Length - 1; i >= 0; i--)
				{
					var originalItem = rewards[i];
					originalItem.Count += CalculateForItem(
						settings.CurrencyRewards[i].PriceFormula,
						itemData.Item,
						itemData.Source.SourceList,
						args);
				}
			}
			// quick and dirty, easier do it here than in a separate loop
			var basicCurrencyAmount = 0;
			// basicCurrencyAmount feeds P in the drop chance. A currency whose total is zero or
			// less gives no reward entry.
			for (int i = 0; i < rewards.Length; i++)
			{
				Mimenia.SDK.Items.Item item = rewards[i];
				if (item.id == ItemDatabase.instance.basicCurrencyId)
					basicCurrencyAmount = item.Count;
				if (item.Count > 0)
					result.rewards.Add(new QuestReward() {
						itemID = item.id,
						itemCount = item.Count,
						type = QuestRewardType.Items,
						visibility = settings.CurrencyRewards[i].Visibility
					});
			}
			// drop acts as a probability: a random value in 0..1 above it skips item rewards for
			// this group, so drop 0.3 gives item rewards about 30% of the time.
			var drop = Calculate(
				settings.ItemDropProbability,
				args,
				new Expression.Arg[] {
					new Expression.Arg("P", basicCurrencyAmount),
					priceFactor
				});
			if (UnityEngine.Random.value > drop)
				continue;
			// Item rewards reuse the size and entry variables with the reward formulas. RewardList
			// is parsed without custom arguments and picked the same way as tasks.
			var rewardItemList = new List<TempItem>();
			sizeCurrent = 0;
			sizeMax = Calculate(settings.RewardSize, args);
			taskEntriesMax = Mathf.RoundToInt(Calculate(settings.RewardPositionsMax, args));
			taskWeightedList = RewardList.ParseList(settings.RewardWeightFormula);
			while (rewardItemList.Count < taskEntriesMax)
			{
				var generatedItemSource = RewardList.FindRandom(taskWeightedList);
				if (generatedItemSource == null)
					break;
				taskWeightedList.Use(generatedItemSource);
				var t = sizeCurrent + generatedItemSource.SourceList.Size;
				if (t > sizeMax)
					continue;
				rewardItemList.Add(new TempItem(generatedItemSource));
				sizeCurrent = t;
			}
			foreach (var itemData in rewardItemList)
			{
				// Reward counts come straight from RewardItemCount, at least 1, with SF as the
				// final summed reward size; no price rebalancing is applied here.
				var countRaw = Math.Max(1, CalculateForItem(
					settings.RewardItemCount,
					itemData.Source.Item,
					itemData.Source.SourceList,
					args,
					new Expression.Arg[] {
						priceFactor,
						new Expression.Arg("S", itemData.Source.SourceList.Size),
						new Expression.Arg("SF", sizeCurrent),
						new Expression.Arg("P", itemData.CalculatedPriceReward)
					}));
				result.rewards.Add(new QuestReward() {
					itemID = itemData.Source.Item.id,
					itemCount = countRaw,
					visibility = itemData.Source.SourceList.Visibility,
				});
			}
		}
		return result;
	}

	public override List<UnityEngine.ScriptableObject> ComponentList()
	{
		return null;
	}

	/// <summary>
	/// Category is copied onto the duplicate explicitly after the base copy.
	/// </summary>
	public override DatabaseEntry Duplicate(int _id)
	{
		DatabaseEntry newEntry = base.Duplicate(_id);
		((TaskData)newEntry).Category = Category;
		return newEntry;
	}

	public override string GetCategoryKey()
	{
		return Category.ToString();
	}

	/// <summary>
	/// GetCategoryID casts the category to a byte, and SetCategory casts such a byte back.
	/// </summary>
	public override byte GetCategoryID()
	{
		return (byte)Category;
	}

	public override void SetCategory(byte _categoryID)
	{
		Category = (QuestType)_categoryID;
	}

	/// <summary>
	/// Assigning the current value does nothing. A change calls SettingsFree before storing the
	/// value and SetChanged afterwards.
	/// </summary>
	public QuestType Category
	{
		get
		{
			return this.category;
		}
		set
		{
			if (category == value)
				return;
			SettingsFree();
			this.category = value;
			SetChanged();
		}
	}

	/// <summary>
	/// Either one explicit item or, when Item is null, every item the database returns for TagMask.
	/// </summary>
	[System.Serializable]
	public class TagItem
	{
		public ItemData Item;

		public int TagMask = -1;
	}

	/// <summary>
	/// Configured item groups plus the filters applied when they are parsed into a weighted list;
	/// it keeps the default parse cached.
	/// </summary>
	[System.Serializable]
	public class WeightedList
	{
		public bool CheckItemLevels = true;
		public bool CheckItemProduceAbility;

		public List<WeightedItems> SourceList = new List<WeightedItems>();

		/// <summary>
		/// Player level the cached default list was built for; -1 forces the first parse.
		/// </summary>
		private int levelParsed = -1;

		/// <summary>
		/// Items laid out as contiguous ranges [WeightLeft, WeightRight), in group order, from 0 up
		/// to MaxWeight.
		/// </summary>
		public class ParsedList
		{
			public float MaxWeight;

			public List<WeightedItem> List = new List<WeightedItem>();

			public ParsedList()
			{
			}

			/// <summary>
			/// Copies every entry, so Use can change ranges and MaxCount without altering the
			/// source list; the Arguments lists are still shared.
			/// </summary>
			public ParsedList(ParsedList _list)
			{
				this.MaxWeight = _list.MaxWeight;
				this.List = new List<WeightedItem>(_list.List.Count);
				foreach (var item in _list.List)
					List.Add(new WeightedItem(item));
			}

			/// <summary>
			/// Removes the picked entry and decrements MaxCount on every other entry from the same
			/// group, removing any that reach 0, so a group with MaxCount 3 yields at most three
			/// picks. Each removal subtracts the entry's weight from MaxWeight and shifts later
			/// ranges left, which keeps the ranges contiguous. Walking backwards keeps the indexes
			/// still to visit valid after each RemoveAt.
			/// </summary>
			public void Use(WeightedItem _item)
			{
				for (int i = List.Count - 1; i >= 0; i--)
				{
					var item = List[i];
					if (item != _item)
						if (item.SourceList != _item.SourceList || --item.MaxCount > 0)
							continue;
					float weight = item.Weight;
					MaxWeight -= weight;
					for (int ii = List.Count - 1; ii > i; ii--)
					{
						List[ii].WeightRight -= weight;
						List[ii].WeightLeft -= weight;
					}
					List.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Flat item list with the same producibility filters as parsing, but without the group
		/// minLevel gate or weights.
		/// </summary>
		public List<ItemData> GetItems()
		{
			var result = new List<ItemData>();
			foreach (var itemg in SourceList)
			{
				foreach (var item in itemg.GetItems())
				{
					if (CheckItemProduceAbility && !item.CanBeProducedNow(Player.Current))
						continue;
					if (CheckItemLevels && !item.CanBeProduced(Player.Current))
						continue;
					result.Add(item);
				}
			}
			return result;
		}

		ParsedList defaultList;

		/// <summary>
		/// Returns the cached default list unless the player's level changed or, for lists that
		/// check producibility, a build occurred. A defined _weightFormula computes per-item
		/// weights and builds a fresh list that is never cached. Group A with weight 2 holding
		/// items x and y, plus group B with weight 1 holding z, gives x [0,2), y [2,4), z [4,5) and
		/// MaxWeight 5.
		/// </summary>
		private ParsedList ParseListCached(Expression _weightFormula = null, Expression.Arg[] _customArguments = null)
		{
			if (levelParsed != Player.Current.level)
				defaultList = null;
			if (CheckItemProduceAbility && TaskData.NewBuilding)
			{
				defaultList = null;
				NewBuilding = false;
			}
			bool isOverride = _weightFormula != null && _weightFormula.IsDefined();
			if (isOverride == false && defaultList != null)
				return defaultList;
			levelParsed = Player.Current.level;
			var weight = 0f;
			var parsedList = new List<WeightedItem>();
			foreach (var itemg in SourceList)
			{
				// Groups above the player's level are skipped, and their WeightLeft and
				// WeightRight are left unchanged.
				if (itemg.minLevel > levelParsed)
					continue;
				itemg.WeightLeft = weight;
				foreach (var item in itemg.GetItems())
				{
					if (CheckItemProduceAbility && !item.CanBeProducedNow(Player.Current))
						continue;
					if (CheckItemLevels && !item.CanBeProduced(Player.Current))
						continue;
					float weightRaw;
					// With custom arguments the uncached CalculateWeight is used. Without a
					// formula each item takes its group's full Weight.
					if (_customArguments != null)
						weightRaw = isOverride
							? CalculateWeight(_weightFormula, item, itemg, _customArguments)
							: itemg.Weight;
					else
						weightRaw = isOverride
							? CalculateWeight(_weightFormula, item, itemg)
							: itemg.Weight;
					// Items with zero or negative weight could never be drawn, so they are left
					// out.
					if (weightRaw <= 0)
						continue;
					var itemWeighted = new WeightedItem() {
						Item = item,
						Weight = weightRaw,
						WeightLeft = weight,
						WeightRight = weight + weightRaw,
						SourceList = itemg,
						MaxCount = itemg.MaxCount
					};
					weight += weightRaw;
					parsedList.Add(itemWeighted);
				}
				itemg.WeightRight = weight;
			}
			var result = new ParsedList() {
				List = parsedList,
				MaxWeight = weight
			};
			if (isOverride == false)
				defaultList = result;
			return result;
		}

		/// <summary>
		/// The cached default is copied because callers such as Generate change it with Use; lists
		/// built from a formula are fresh and returned as they are.
		/// </summary>
		public ParsedList ParseList(Expression _weightFormula = null, Expression.Arg[] _customArguments = null)
		{
			var list = ParseListCached(_weightFormula, _customArguments);
			return ReferenceEquals(list, defaultList) ? new ParsedList(list) : list;
		}

		/// <summary>
		/// This method and the next two read the parsed list without copying it and do not change
		/// it.
		/// </summary>
		public float GetTotalWeight(Expression _weightFormula = null)
		{
			return ParseListCached(_weightFormula).MaxWeight;
		}

		public ItemData FindRandom(Expression _weightFormula = null)
		{
			return FindRandom(ParseListCached(_weightFormula)).Item;
		}

		public WeightedItem Find(ItemData _item, Expression _weightFormula = null)
		{
			return Find(ParseListCached(_weightFormula), _item);
		}

		public WeightedItem Find(ParsedList _cache, ItemData _item)
		{
			return _cache.List.Find(t => t.Item == _item);
		}

		/// <summary>
		/// Binary search over the sorted, contiguous ranges for a uniform random weight; it returns
		/// null only for an empty list. With the ranges above and weight 4.5, index 1 covers [2,4),
		/// so 4.5 &gt;= 4 moves leftIndex to 2; that equals rightIndex, and z is returned.
		/// </summary>
		public WeightedItem FindRandom(ParsedList _cache)
		{
			if (_cache.List.Count == 0)
				return null;

			// Random.Range with floats can return MaxWeight itself, and float drift after Use can
			// leave MaxWeight above the last range; such a weight falls in no half-open range, so
			// the range the search narrows down to is taken.
			var weight = UnityEngine.Random.Range(0, _cache.MaxWeight);
			int leftIndex = 0;
			int rightIndex = _cache.List.Count - 1;
			while (true)
			{
				var index = (leftIndex + rightIndex) / 2;
				var item = _cache.List[index];
				if (leftIndex == rightIndex || weight >= item.WeightLeft && weight < item.WeightRight)
					return item;
				else if (weight >= item.WeightRight)
					leftIndex = index + 1;
				else
					rightIndex = index;
			}
		}
	}

	/// <summary>
	/// Base weight, range bounds, per-group pick cap and formula arguments shared by configured
	/// groups and parsed entries.
	/// </summary>
	public abstract class WeightedItemBase
	{
		public float Weight = 1f;

		public float WeightLeft;
		public float WeightRight;
		public short MaxCount = 1;
		public List<Expression.Arg> Arguments = new List<Expression.Arg>();

		public abstract IList<ItemData> GetItems();

		public WeightedItemBase()
		{
		}

		/// <summary>
		/// Copies the values, but Arguments is the same list object as the source's.
		/// </summary>
		public WeightedItemBase(WeightedItemBase _item)
		{
			this.Weight = _item.Weight;
			this.Arguments = _item.Arguments;
			WeightLeft = _item.WeightLeft;
			WeightRight = _item.WeightRight;
			MaxCount = _item.MaxCount;
		}
	}

	/// <summary>
	/// Size counts against the task or reward size budget, minLevel gates the group by player
	/// level, and Visibility is applied to item rewards drawn from this group.
	/// </summary>
	[System.Serializable]
	public class WeightedItems : WeightedItemBase
	{
		public List<TagItem> Items = new List<TagItem>();

		public float Size = 1;

		public int minLevel = 1;

		public QuestRewardVisibility Visibility = QuestRewardVisibility.Normal;

		/// <summary>
		/// A null Items list gives an empty result. A tag lookup can add several items, and an item
		/// listed twice appears twice.
		/// </summary>
		public override IList<ItemData> GetItems()
		{
			var result = new List<ItemData>();
			if (Items == null)
				return result;
			foreach (var item in Items)
			{
				if (item.Item != null)
					result.Add(item.Item);
				else
					result.AddRange(ItemDatabase.instance.GetByTag(item.TagMask));
			}
			return result;
		}
	}

	/// <summary>
	/// One parsed entry: an item with its range and the group it came from. Use compares SourceList
	/// references to apply the group cap.
	/// </summary>
	public class WeightedItem : WeightedItemBase
	{
		public WeightedItems SourceList;

		public ItemData Item;

		public WeightedItem()
		{
		}

		public WeightedItem(WeightedItem _item) : base(_item)
		{
			Item = _item.Item;
			SourceList = _item.SourceList;
		}

		public override IList<ItemData> GetItems()
		{
			return new ItemData[] { Item };
		}
	}

	/// <summary>
	/// Working record for a chosen task or reward item, holding its source entry, the Item with its
	/// final count, and its per-position prices.
	/// </summary>
	private class TempItem
	{
		public Mimenia.SDK.Items.Item Item;

		public WeightedItem Source;

		public float CalculatedPriceTask;
		public float CalculatedPriceReward;

		public TempItem(WeightedItem _source)
		{
			Source = _source;
		}

		/// <summary>
		/// Prices start at the item's BasicPrice, and the settings' position price formulas replace
		/// them where defined. The one-argument constructor leaves both prices at 0.
		/// </summary>
		public TempItem(WeightedItem _source, TaskDatabase.CategorySettings _settings)
		{
			Source = _source;
			CalculatedPriceTask = Source.Item.BasicPrice;
			CalculatedPriceReward = CalculatedPriceTask;
			Calculate(_settings);
		}

		/// <summary>
		/// The item variables are built once and shared by both formulas. Each formula is evaluated
		/// with its own saved arguments and the group's arguments.
		/// </summary>
		public void Calculate(TaskDatabase.CategorySettings _settings)
		{
			if (_settings.TaskPositionPrice.IsDefined() || _settings.RewardPositionPrice.IsDefined())
			{
				var itemArg = GetItemInfo(Source.Item);
				if (_settings.TaskPositionPrice.IsDefined())
					CalculatedPriceTask = (float)_settings.TaskPositionPrice.Evaluate(
						_settings.TaskPositionPrice.SavedArguments,
						Source.SourceList.Arguments,
						itemArg);
				if (_settings.RewardPositionPrice.IsDefined())
					CalculatedPriceReward = (float)_settings.RewardPositionPrice.Evaluate(
						_settings.RewardPositionPrice.SavedArguments,
						Source.SourceList.Arguments,
						itemArg);
			}
		}
	}

}
