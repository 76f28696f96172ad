/*
 * Runs a player's quest system: four quest lists, a shared pending queue, claimable rewards, timed
 * festivals and generated delivery orders. Each QuestList picks its next eligible quest and either
 * starts it as a copied order object under the manager or, when pending is used, hands it to the
 * manager's queue. That queue is sorted by category priority, and QuestPendingBegin starts quests
 * from it later. All lists share the manager's list of running quests, so MaxQuestsActive caps
 * them together, and a finished quest makes every list call Begin again to fill the freed slots.
 * Save data flows through Serialize and Deserialize, and BeforeDeserialize stops everything first.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Candlelight;
using Mimenia;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Tutorial;
using JetBrains.Annotations;

public class CBQuestManager : PlayerStored
{
	public const string NameShort = "qm";
	public const string NameFull = "Quests";

	/// <summary>
	/// Counts collections during a festival; every tenth one replays the fireworks and resets the
	/// count. It is static, so every instance shares it.
	/// </summary>
	private static int Swipes;

	[Tooltip("Максимальное число активных квестов по всем спискам")]
	public int MaxQuestsActive = 3;

	/// <summary>
	/// Every running quest order across all four lists. QuestList.BeginPending and Begin compare
	/// its count with MaxQuestsActive.
	/// </summary>
	private List<QuestActionsOrder> activeQuests = new List<QuestActionsOrder>(5);

	/// <summary>
	/// Выполняются в случайном порядке. Перезапускается при завершении.
	/// </summary>
	[Tooltip("Выполняются в случайном порядке. Перезапускается при завершении.")]
	public QuestList QuestsGeneric = new QuestList(QuestCategory.Generic);
	/// <summary>
	/// Выполняются линейно один раз.
	/// </summary>
	[Tooltip("Выполняются линейно один раз.")]
	public QuestList QuestsStory = new QuestList(QuestCategory.Story);
	/// <summary>
	/// Выполняются линейно один раз.
	/// </summary>
	[Tooltip("Выполняются линейно один раз.")]
	public QuestList QuestsCharacter = new QuestList(QuestCategory.Character);
	/// <summary>
	/// Выполняются линейно один раз.
	/// </summary>
	[Tooltip("Выполняются линейно один раз.")]
	public QuestList QuestsSpecial = new QuestList(QuestCategory.Special);

	public QuestList[] AllQuests
	{
		// A new array is built on each read. Its order (Character, Story, Special, Generic) is the
		// order in which lists are asked to take a pending quest or to begin.
		get { return new[] {QuestsCharacter, QuestsStory, QuestsSpecial, QuestsGeneric}; }
	}

	static CBQuestManager()
	{
		// Forwards the progress of any quest objective to OnQuestUpdateProgress together with its
		// root, which is null when the root is not a QuestActions.
		QuestLogic.OnGlobalProgressUpdate += _logic =>
		{
			QuestActions actions = _logic.Root as QuestActions;
			OnQuestUpdateProgress.Execute(actions, _logic);
		};

		OnFestivalStart += () =>
		{
			Swipes = 0;
			FestivalFireworks.Play();
		};

		// Only collections made while the festival multiplier exceeds 1 are counted.
		EntityProducer.OnCollect += _producer =>
		{
			if (currentFestivalMultiplier > 1.0f)
			{
				if (++Swipes >= 10)
				{
					FestivalFireworks.Play();
					Swipes = 0;
				}
			}
		};
	}

	/// <summary>
	/// Indexed by the numeric value of a QuestCategory. PendingEnqueue keeps entries with higher
	/// values nearer the front of the queue.
	/// </summary>
	private int[] categoryPriorities = new int[]
	{
		0,
		3,
		2,
		1
	};

	/// <summary>
	/// Quests waiting for the player to start them. All lists share this queue, and PendingEnqueue
	/// keeps it ordered.
	/// </summary>
	private readonly List<QuestData> questsQueued = new List<QuestData>();
	/// <summary>
	/// Finished orders whose reward has not yet been claimed through GetReward.
	/// </summary>
	private readonly List<QuestActionsOrder> pendingReward = new List<QuestActionsOrder>();

	[Tooltip("Количество айтемов, вызывающее генерацию специальных квестов")]
	[SerializeField] private int minOverflowCount = 10;

	#region Festivals

	[Tooltip("Множитель ресурсов от фестиваля")]
	public float festivalMultiplier = 1.0f;

	[Tooltip("Время работы фестиваля")] public int festivalTime = 3600;
	[Tooltip("Доп. время работы фестиваля в секундах")] public int addedFestivalTime = 30 * 60;

	[Tooltip("Стоимость продления фестиваля defaultPrice + ((playerLevel - startLevel) / deltaLevel)*addedGem")]
	public int startLevel = 11;

	public int defaultPrice = 10;
	public int deltaLevel = 1;
	public int addedGem = 5;

	#endregion

	#region Delivery
	[Tooltip("Время генерации нового квеста в секундах")]
	public long NewCarQuestTime = 60L;

	[Tooltip("Стоимость ускорения машинки в рубинах")]
	public int DeliverySpeedUpPrice = 1;

	[Tooltip("Коэффициент для прибыли с одного итема")]
	public float KoefCarItem = 1;

	[Tooltip("Настройки количества квестов и айтемов")] [SerializeField]
	private List<LevelQuests> CarQuestsSettings = new List<LevelQuests>();

	[Tooltip("Итемы предустановленных квестов машинки")] [SerializeField]
	private List<PremadeQuestItems> PremadeCarQuests = new List<PremadeQuestItems>();

	[Tooltip("Настройки специальных квестов доставки")] [SerializeField]
	private List<SpecialQuest> SpechialCarQuests = new List<SpecialQuest>();

	[Tooltip("Уровень, необходимый для разблокирования автостанции")]
	public int CarUnlockedLevel;

	[HideInInspector]
	public bool CarUnlocked
	{
		// Reads the level of Player.Current, not the level of this manager's player.
		get { return CarUnlockedLevel <= Player.Current.level; }
	}

	[Tooltip("Итемы, необходимые для ремонта автостанции")]
	public Item[] DeliveryRepairItems;

	[Tooltip("Количество наименований квестов")]
	public int DeliveryQuestNamesCount;

	[HideInInspector] public List<string> EnabledNames;

	public List<CarQuestInfo> CarQuests = new List<CarQuestInfo>();

	[Tooltip("Максимальное количество квестов")]
	public int MaxCarQuestCount = 6;

	[HideInInspector]
	public bool DeliveryRepaired = false;

	/// <summary>
	/// Maps a removed delivery quest to the Clocks.time at which it was removed. UpdateDeletedQuest
	/// releases it once NewCarQuestTime has passed.
	/// </summary>
	public Dictionary<CarQuestInfo, long> DeletedCarQuestsManager = new Dictionary<CarQuestInfo, long>();

	/// <summary>
	/// Index of the next entry in PremadeCarQuests. It is saved as pcarIndex, so each premade order
	/// is handed out once, in order.
	/// </summary>
	private int premadeIndex;

	#endregion

	#region delivery
	private int defaultQuestCount = 3;
	private int defaultTypeCount = 3;
	private int defaultItemCount = 3;
	#endregion

	#region events

	public static event Action<QuestData> OnQuestPending;
	public static event Action<QuestActionsOrder> OnQuestBegin;
	public static event Action<QuestActionsOrder, QuestActions> OnQuestStage;
	public static event Action<QuestActions, QuestLogic> OnQuestUpdateProgress;
	public static event Action<QuestActionsOrder> OnQuestComplete;

	public static event Action<QuestData> OnQuestWaitForClaim;
	public static event Action<QuestData, List<Item>> OnQuestClaimed;

	public static event Action OnFestivalStart;
	public static event Action OnFestivalEnd;

	public event Action<CarQuestInfo> OnQuestEnabled;

	public static event Action OnDeliveryRepaired;
	public static event Action OnCarQuestDone;

	#endregion
	[PropertyBackingField("IsEnabled")]
	[SerializeField]
	private bool isEnabled = false;

	[HideInInspector]
	public bool IsEnabled
	{
		get
		{
			return isEnabled;
		}
		// Setting true begins every list and setting false stops every list, even when the value
		// does not change. OnStart relies on this to reapply the saved flag.
		set
		{
			isEnabled = value;

			if (value)
			{
				foreach (QuestList questList in AllQuests)
					questList.Begin();
			}
			else
			{
				foreach (QuestList questList in AllQuests)
					questList.Stop();
			}
		}
	}

	[NonSerialized]
	public long FestivalEndTime;

	public QuestData QuestPending
	{
		get { return questsQueued.First(null); }
	}

	public void PendingEnqueue(QuestData _data)
	{
		// Kept to detect whether the insert changed the head, because OnQuestPending fires only
		// then.
		QuestData oldFirst = questsQueued.First(null);

		if (questsQueued.Count > 0)
		{
			//ASC сортировка
			bool inserted = false;
			// Walks from the back and inserts right after the last entry of strictly higher
			// priority, or at the front if there is none. With priorities [3, 1] and a new 2, the
			// scan passes the 1, stops at the 3 and gives [3, 2, 1]. A new 3 finds nothing higher,
			// so it goes first, ahead of the existing 3.
			for (int i = questsQueued.Count - 1; i >= 0; i--)
			{
				var qd = questsQueued[i];

				if (categoryPriorities[(byte) qd.Category] > categoryPriorities[(byte) _data.Category])
				{
					questsQueued.Insert(i + 1, _data);
					inserted = true;
					break;
				}
			}
			if (!inserted)
				questsQueued.Insert(0, _data);
		}
		else
			questsQueued.Add(_data);

		QuestData newQuestPending = questsQueued.First(null);
		if (newQuestPending != oldFirst)
			OnQuestPending.Execute(newQuestPending);
	}

	public bool QuestPendingBegin()
	{
		if (questsQueued.Count == 0)
		{
			Debug.LogError("Trying to begin NULL quest!");
			return false;
		}
		
		// Prefers the quest the notification UI is showing and falls back to the head of the
		// queue. The quest leaves the queue before any list is tried, so a false return means no
		// list accepted it.
		QuestData data = questsQueued.Find(_data => _data == UIQuestNotification.Instance.Quest) ?? questsQueued.First(null);
		questsQueued.Remove(data);
		for (int i = 0; i < AllQuests.Length; i++)
		{
			if (AllQuests[i].BeginPending(data))
			{
				// Announces the new head only when one remains.
				if (questsQueued.Count > 0)
					OnQuestPending.Execute(QuestPending);

				// A slot may have been taken or freed, so every list refills itself.
				foreach (QuestList _list in AllQuests)
					_list.Begin();
				return true;
			}
		}
		return false;
	}

	public List<QuestActionsOrder> GetRewardsPending()
	{
		return pendingReward;
	}

	/// <summary>
	/// A null order is ignored. Listeners receive the quest data, not the order.
	/// </summary>
	public void PutReward(QuestActionsOrder _activeQuest)
	{
		if (_activeQuest == null)
			return;

		pendingReward.Add(_activeQuest);
		OnQuestWaitForClaim.Execute(_activeQuest.OwnerQuest);
	}

	/// <summary>
	/// Returns false for a null or inactive quest, or while the current stage is not complete. For
	/// a quest in pendingReward, the reward is added to the inventory with rejection enabled; if
	/// the inventory refuses it, nothing is marked and false is returned, although _rewards has
	/// already been filled. Setting IsComplete tells the order's stop handler in BeginQuest not to
	/// grant the reward a second time.
	/// </summary>
	public bool GetReward(QuestActionsOrder _quest, List<Item> _rewards = null)
	{
		if (_quest == null || _quest.Active == null)
		{
			if (_quest != null)
				Debug.LogError("Trying to get reward for quest " + _quest.name + ", but it's inacive!");
			return false;
		}

		// Cleared before the completion check, so the caller's list is empty on the false return
		// that follows.
		if (_rewards != null)
			_rewards.Clear();

		if (!_quest.Active.IsComplete())
			return false;

		if (pendingReward.Contains(_quest))
		{
			List<Item> items = _quest.Active.GetReward();
			if(_rewards != null)
				_rewards.AddRange(items);
			if (!Player.Current.Items.AddItems(items, rejectedMethod: ProcessMethod.Reject, statisticTag: StatisticTag.QUEST))
				return false;

			OnQuestClaimed.Execute(_quest.OwnerQuest, items);
			pendingReward.Remove(_quest);
		}

		_quest.IsComplete = true;
		return true;
	}

	public bool IsPlaying(QuestData _quest)
	{
		foreach (QuestList questList in AllQuests)
			if (questList.GetActive(_quest) != null)
				return true;

		return false;
	}

	public bool IsComplete(QuestData _quest)
	{
		foreach (QuestList _list in AllQuests)
			if (_list.IsComplete(_quest))
				return true;

		return false;
	}

	public bool IsPlayingOrComplete(int questId)
	{
		// Looks the id up in QuestDatabase and then searches every list, like the overload that
		// takes QuestData.
		QuestData quest = QuestDatabase.Instance[questId];
		foreach (var _list in AllQuests)
			if (_list.GetActive(quest) != null || _list.IsComplete(quest))
				return true;

		return false;
	}

	public bool IsPlayingOrComplete(QuestData _quest)
	{
		foreach (QuestList _list in AllQuests)
			if (_list.GetActive(_quest) != null || _list.IsComplete(_quest))
				return true;

		return false;
	}

	public QuestActionsOrder GetActive(QuestData _quest)
	{
		foreach (QuestList _list in AllQuests)
		{
			QuestActionsOrder act = _list.GetActive(_quest);
			if(act != null)
				return act;
		}

		return null;
	}

	[HideInInspector] public static float currentFestivalMultiplier { get; private set; } = 1.0f;

	public int FestivalSpeedUp
	{
		get
		{
			int level = Player.Current.level;
			// With the defaults startLevel 11, defaultPrice 10, deltaLevel 1 and addedGem 5, level
			// 15 costs 10 + 4 / 1 * 5 = 30 gems. The division is integer, so with deltaLevel 2,
			// level 14 costs 10 + 1 * 5 = 15.
			if (level > startLevel)
				return defaultPrice + (level - startLevel) / deltaLevel * addedGem;
			return defaultPrice;
		}
	}

	public void EndFestival()
	{
		// Resetting the static multiplier also stops the collection counter in the static
		// constructor from counting.
		currentFestivalMultiplier = 1.0f;
		FestivalEndTime = 0L;
		OnFestivalEnd.Execute();
	}

	public void StartFestival()
	{
		currentFestivalMultiplier = festivalMultiplier;
		// festivalTime is added to Clocks.time, so both use the same units.
		FestivalEndTime = Clocks.time + festivalTime;
		OnFestivalStart.Execute();

		// The timer coroutine runs on this component, so StopAllCoroutines in BeforeDeserialize
		// stops it.
		StartCoroutine(FestTimer());
	}

	private IEnumerator FestTimer()
	{
		var tm = new WaitForSeconds(1);
		// The end time is checked once a second, so the end of the festival is noticed up to a
		// second late.
		while (Clocks.time < FestivalEndTime)
			yield return tm;
		EndFestival();
	}

	public bool IsFestivalActive()
	{
		// Reads the end time stored on the current player's manager, not on this instance.
		return Player.Current.Quests.FestivalEndTime > Clocks.time;
	}

	/// <summary>
	/// Merges the reward items of all tasks by item id and sums their counts. Two tasks giving 100
	/// and 50 of the same item yield one entry of 150.
	/// </summary>
	public List<Item> ProbableReward(OtherQuestInfo questInfo)
	{
		List<Item> rewards = new List<Item>();
		Dictionary<int, int> itemCount = new Dictionary<int, int>();
		foreach (OtherQuestTask task in questInfo.tasks)
		{
			foreach (var item in task.RewardItems)
			{
				if (itemCount.ContainsKey(item.id))
					itemCount[item.id] += (int) item.Count;
				else
					itemCount.Add(item.id, (int) item.Count);
			}
		}

		foreach (var kvp in itemCount)
		{
			rewards.Add(new Item(kvp.Key, kvp.Value));
		}

		return rewards;
	}

	/// <summary>
	/// Rebuilds the delivery board: the active quest first, then every quest still cooling down,
	/// then newly generated quests until GetCarQuestsCount is reached. With a count of 4, one
	/// active quest and one deleted quest, two new ones are generated. If the first two already
	/// meet or exceed the count, none are generated.
	/// </summary>
	public void RefreshCarQuests()
	{
		CarQuests.Clear();
		int normalQuestsCount = 0;
		if (Player.Current.Quests.ActiveCarQuest != null)
		{
			CarQuests.Add(ActiveCarQuest);
			normalQuestsCount++;
		}

		foreach (var quest in Player.Current.Quests.DeletedCarQuestsManager)
		{
			CarQuests.Add(quest.Key);
			normalQuestsCount++;
		}

		for (int i = normalQuestsCount; i < Player.Current.Quests.GetCarQuestsCount(); i++)
		{
			// Passing true lets generation produce a special overflow order.
			CarQuests.Add(Player.Current.Quests.GenerateCarQuestInfo(true));
		}
	}

	public CarQuestInfo GetSpechialQuest()
	{
		foreach (var sq in CarQuests)
		{
			if (sq.IsSpecialQuest)
				return sq;
		}

		return null;
	}

	public CarQuestInfo ActiveCarQuest { get; set; }

	/// <summary>
	/// Returns true at once if the station is already repaired. Otherwise the repair items are
	/// taken from the inventory. If that fails, Payment.Pay opens, its success callback calls this
	/// method again with _forced set, and that call repairs without the items. The first call
	/// returns false in that case.
	/// </summary>
	public bool TryRepairDelivery(bool _forced = false)
	{
		if (Player.Current.Quests.DeliveryRepaired)
			return true;

		if (!Player.Current.Items.RemoveItems(Player.Current.Quests.DeliveryRepairItems, DeliveryStation.Instance.gameObject,
			StatisticTag.REPAIR) && !_forced)
		{
			Payment.Pay(Player.Current.Quests.DeliveryRepairItems, StatisticTag.REPAIR,
				() => { TryRepairDelivery(true); }, null, DeliveryStation.Instance.gameObject); 
			return false;
		}

		Player.Current.Quests.DeliveryRepaired = true;
		DeliveryStation.Instance.Init(true);
		if (OnDeliveryRepaired != null)
			OnDeliveryRepaired();
		return true;
	}
	/// <summary>
	/// Settings are read as level brackets sorted by Level: a bracket applies when the player is at
	/// or above its Level and below the next bracket's Level. With Levels 1, 5 and 10, level 7
	/// selects the bracket at 5 and level 12 selects the last one. A player below the first bracket
	/// gets the default of 3.
	/// </summary>
	public int GetCarQuestsCount()
	{
		for (int i = 0; i < CarQuestsSettings.Count; i++)
		{
			if (Player.Current.level >= CarQuestsSettings[i].Level)
			{
				if (i + 1 >= CarQuestsSettings.Count || Player.Current.level < CarQuestsSettings[i + 1].Level)
				{
					return CarQuestsSettings[i].QuestCount;
				}
			}
		}
		return defaultQuestCount;
	}

	/// <summary>
	/// Uses the same bracket lookup as GetCarQuestsCount and returns the allowed number of distinct
	/// items per delivery order.
	/// </summary>
	private int GetMaxCarQuestTypeItems()
	{
		for (int i = 0; i < CarQuestsSettings.Count; i++)
		{
			if (Player.Current.level >= CarQuestsSettings[i].Level)
			{
				if (i + 1 >= CarQuestsSettings.Count || Player.Current.level < CarQuestsSettings[i + 1].Level)
					return CarQuestsSettings[i].MaxTypeCount;
			}
		}
		return defaultTypeCount;
	}

	/// <summary>
	/// Uses the same bracket lookup and returns the per-item count limit.
	/// </summary>
	private int GetMaxCarQuestItems()
	{
		for (int i = 0; i < CarQuestsSettings.Count; i++)
		{
			var quest = CarQuestsSettings[i];
			if (Player.Current.level >= quest.Level)
			{
				if (i + 1 >= CarQuestsSettings.Count || Player.Current.level < CarQuestsSettings[i + 1].Level)
					return quest.MaxItemCount;
			}
		}
		return defaultItemCount;
	}

	public IEnumerator UpdateDeletedQuest()
	{
		// Waits one frame before the first pass.
		yield return null;
		while (true)
		{
			foreach (KeyValuePair<CarQuestInfo, long> pair in DeletedCarQuestsManager)
			{
				// For a quest still cooling down, the remaining time is NewCarQuestTime minus the
				// elapsed time. A quest removed at 1000 with NewCarQuestTime 60 shows 60 - 1045 +
				// 1000 = 15 at time 1045.
				if (Clocks.time - pair.Value < NewCarQuestTime)
				{
					long leftTime = NewCarQuestTime - Clocks.time + pair.Value;
					UICarQuests.Instance.deliveryTimer.UpdateTimer(pair.Key, leftTime);
				}
				else
				{
					// The first expired quest is announced and the scan stops, so at most one
					// quest is released per pass, one pass a second.
					OnQuestEnabled.Invoke(pair.Key);
					DeliveryStation.Instance.CheckQuestReady();
					break;
				}
			}

			yield return new WaitForSeconds(1f);
		}
	}

	public void EndCarQuest()
	{
		if (OnCarQuestDone != null)
			OnCarQuestDone.Invoke();
		QuestManagerBasic.OnCompleteQuestType.Invoke(QuestType.Delivery);
	}

	/// <summary>
	/// Builds one delivery order. While premade orders remain, the next one is used. Otherwise,
	/// with checkOverflow set, the item the player holds most of (at least minOverflowCount) can
	/// seed a special order; failing that, a random order is built. Each order draws a name from
	/// EnabledNames, or gets a numbered default once that pool is empty.
	/// </summary>
	public CarQuestInfo GenerateCarQuestInfo(bool checkOverflow = false)
	{
		List<int> enabledItems = new List<int>();
		// Only produceable items unlocked at the player's level can be requested. Each chosen item
		// is removed from this list, so one order never asks for the same item twice.
		foreach (var e in ItemDatabase.instance.entries) if (e is ItemData d && d.Category == ItemCategory.Produceable && d.Level <= Player.Current.level) enabledItems.Add(d.id);
		CarQuestInfo info = null;

		//если есть предустановленные квесты - генерируем их
		if (premadeIndex < PremadeCarQuests.Count)
		{
			OtherQuestTask[] tasks = new OtherQuestTask[PremadeCarQuests[premadeIndex].Items.Length];
			
			OtherQuestInfo _qinfo = new OtherQuestInfo(tasks);
			for (int t = 0; t < tasks.Length; t++)
			{
				// Coins are BasicPrice times count times KoefCarItem, truncated; with price 5,
				// count 4 and KoefCarItem 1.5 that is 30. Experience is ExpOnUse times count.
				Item[] reward = new Item[]
				{
					new Item(Player.Current.Items.Coins.id,
						(int) (PremadeCarQuests[premadeIndex].Items[t].Data.BasicPrice *
						       (int) PremadeCarQuests[premadeIndex].Items[t].Count * KoefCarItem)),
					new Item(Player.Current.Items.Experience.id,
						(int) PremadeCarQuests[premadeIndex].Items[t].Data.ExpOnUse *
						(int) PremadeCarQuests[premadeIndex].Items[t].Count)
				};

				tasks[t] = new OtherQuestTask(_qinfo, PremadeCarQuests[premadeIndex].Items[t], reward);
			}

			info = new CarQuestInfo(_qinfo);
			// Premade orders are numbered from 1 in their configured order.
			info.Number = premadeIndex + 1;
			info.IsPremade = true;
			premadeIndex++;
		}

		//если нет предустановленных квестов - генерируем случайные
		if (info == null)
		{
			//генерировать квесты для переполнения айтемов
			if (checkOverflow)
			{
				int itemId = 0;
				int maxOverflowCount = 0;
				// Keeps the strictly largest stock that reaches minOverflowCount. On a tie, the
				// earlier item stays.
				foreach (int enabledItem in enabledItems)
				{
					int count = Player.Current.Items.ItemCount(enabledItem);
					if (count >= minOverflowCount && count > maxOverflowCount)
					{
						itemId = enabledItem;
						maxOverflowCount = count;
					}
				}

				var sq = GetSpechialQuest();
				if (itemId != 0)
				{
					// A new special order is made only when none is on the board, or when the
					// existing one is cooling down or is the active quest.
					if (sq == null || DeletedCarQuestsManager.ContainsKey(sq) || sq == ActiveCarQuest)
					{
						SpecialQuest _quest = SpechialCarQuests[UnityEngine.Random.Range(0, SpechialCarQuests.Count)];
						int itemTypeCount = UnityEngine.Random.Range(_quest.StorageItemMinTypeCount,
							_quest.StorageItemMaxTypeCount + 1);
						int otherTypeCount = UnityEngine.Random.Range(_quest.OtherItemMinTypeCount,
							_quest.OtherItemMaxCount + 1);
						// One overflow task, plus tasks for stocked items and for other items,
						// capped by the number of unlocked items.
						OtherQuestTask[] tasks = new OtherQuestTask[Math.Min(1 + itemTypeCount + otherTypeCount, enabledItems.Count)];
						OtherQuestInfo _qinfo = new OtherQuestInfo(tasks);
						info = new CarQuestInfo(_qinfo);
						info.IsSpecialQuest = true;
						for (int t = 0; t < tasks.Length; t++)
						{
							int taskItemId = 0;
							int taskItemCount = 0;

							//первое задание - переполняющий итем
							if (t == 0)
							{
								taskItemId = itemId;
								// Random.Range with ints excludes the upper bound, so adding 1
								// makes GoalItemMaxCount reachable.
								taskItemCount =
									UnityEngine.Random.Range(_quest.GoalItemMinCount, _quest.GoalItemMaxCount + 1);
							}
							//итемы, которые есть на складе
							else if (t > 0 && t < 1 + itemTypeCount)
							{
								// Takes the first remaining unlocked item the player has in stock.
								// With 3 in stock and a limit of 5, the count is drawn from 1 to
								// min(3, 5) = 3.
								foreach (int enabledItem in enabledItems)
								{
									if (Player.Current.Items.ItemCount(enabledItem) > 0)
									{
										taskItemId = enabledItem;
										taskItemCount = UnityEngine.Random.Range(1,
											Math.Min(Player.Current.Items.ItemCount(enabledItem) + 1,
												GetMaxCarQuestItems() + 1));
										break;
									}
								}
							}
							//итемы, которых может не быть на складе
							if (taskItemId == 0)
							{
								taskItemId = enabledItems[UnityEngine.Random.Range(0, enabledItems.Count)];
								taskItemCount = UnityEngine.Random.Range(1, GetMaxCarQuestItems());
							}
							Item require = new Item(taskItemId, taskItemCount);

							Item[] reward = new Item[]
							{
								new Item(Player.Current.Items.Coins.id,
									(int) (require.Data.BasicPrice *
									       KoefCarItem *
									       taskItemCount)),
								new Item(Player.Current.Items.Experience.id,
									(int) require.Data.ExpOnUse *
									taskItemCount)
							};

							tasks[t] = new OtherQuestTask(_qinfo, require, reward);
							enabledItems.Remove(taskItemId);
						}
					}
				}
			}
			//если небыло переполнения или есть уже переполняющиеся, то генерируем обычный запрос
			if (info == null)
			{
				// The number of distinct items is drawn from 1 up to the smaller of the unlocked
				// count and the bracket limit, inclusive.
				byte itemsType = enabledItems.Count < GetMaxCarQuestTypeItems()
					? (byte) UnityEngine.Random.Range(1, enabledItems.Count + 1)
					: (byte) UnityEngine.Random.Range(1, GetMaxCarQuestTypeItems() + 1);
				
				OtherQuestTask[] tasks = new OtherQuestTask[itemsType];
				OtherQuestInfo _qinfo = new OtherQuestInfo(tasks);
				info = new CarQuestInfo(_qinfo);
				// The loop also stops when the unlocked items run out.
				for (int t = 0; t < itemsType && enabledItems.Count > 0; t++)
				{
					int itemId = enabledItems[UnityEngine.Random.Range(0, enabledItems.Count)];
					int itemCount = UnityEngine.Random.Range(1, GetMaxCarQuestItems());
					Item require = new Item(itemId, itemCount);

					Item[]
						reward = new Item[]{new Item(Player.Current.Items.Coins.id,(int) (require.Data.BasicPrice * KoefCarItem * itemCount)),
							new Item(Player.Current.Items.Experience.id,(int) require.Data.ExpOnUse * itemCount)};

					tasks[t] = new OtherQuestTask(_qinfo, require, reward);
					enabledItems.Remove(itemId);
				}
			}
		}

		if (info != null)
		{
			// Names are drawn from EnabledNames without replacement.
			if (EnabledNames.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, EnabledNames.Count);
				info.Name = EnabledNames[index];
				EnabledNames.Remove(info.Name);
			}
			else
			{
				// Once the pool is empty, a numbered key from 1 to DeliveryQuestNamesCount is
				// used.
				int index = UnityEngine.Random.Range(1, DeliveryQuestNamesCount + 1);
				info.Name = "quest_name" + index;
			}
		}

		return info;
	}

	/// <summary>
	/// Only the current player's manager stays active. Generic quests are shuffled whenever that
	/// list starts a fresh cycle. When the list ends, its progress is erased and it begins again
	/// after a clock delay of 3600.
	/// </summary>
	private void Awake()
	{
		if (Player.IsCurrent())
		{
			QuestsGeneric.OnBegin += () => { QuestsGeneric.Shuffle(); };
			QuestsGeneric.OnEnd += () =>
			{
				//generic quests
				QuestsGeneric.EraseProgress();
				this.CallTimeoutByClock(() => { QuestsGeneric.Begin(false); }, 3600);
			};

			Player.OnLoaded += OnStart;
			Player.OnLevelUpAnimation += OnStartNoTimeout;
		}
		else
			gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		TutorialBase.OnGlobalStopEvent += OnTutorEnd;
	}

	private void OnDisable()
	{
		TutorialBase.OnGlobalStopEvent -= OnTutorEnd;
	}

	/// <summary>
	/// Every list tries to fill its slots again once any tutorial stops.
	/// </summary>
	private void OnTutorEnd(TutorialBase _tutorialBase)
	{
		foreach (QuestList _list in AllQuests)
			_list.Begin();
	}

	private void QuestComplete(QuestActionsOrder _quest)
	{
		OnQuestComplete.Execute(_quest);
	}

	/// <summary>
	/// Removing and then re-adding the tutorial handler leaves it subscribed once. Before the load,
	/// the lists are stopped, the running and reward lists are emptied, and all coroutines on this
	/// component are stopped, including the festival timer and the list timers.
	/// </summary>
	public override void BeforeDeserialize()
	{
		TutorialBase.OnGlobalStopEvent -= OnTutorEnd;
		foreach (QuestList _list in AllQuests)
			_list.Stop();

		pendingReward.Clear();
		activeQuests.Clear();
		TutorialBase.OnGlobalStopEvent += OnTutorEnd;

		StopAllCoroutines();
	}

	/// <summary>
	/// Each quest list is saved under its own key. Delivery quests that are cooling down are stored
	/// with their removal time under delquests, which is why they are skipped in the carquest
	/// array.
	/// </summary>
	public override JsonObject Serialize()
	{
		JsonObject data = new JsonObject();
		data["gen"] = QuestsGeneric.Serialize();
		data["str"] = QuestsStory.Serialize();
		data["chr"] = QuestsCharacter.Serialize();
		data["spc"] = QuestsSpecial.Serialize();
		data["drep"] = DeliveryRepaired;
		if (ActiveCarQuest != null)
		{
			data["carqst"] = ActiveCarQuest.Serialize();
		}

		data["pcarIndex"] = premadeIndex;
		JsonArray deletedArrs = new JsonArray();
		foreach (KeyValuePair<CarQuestInfo, long> deletedCarQuest in DeletedCarQuestsManager)
		{
			JsonObject deletedInfo = new JsonObject();

			deletedInfo.Add("qtime", deletedCarQuest.Value);
			deletedInfo.Add("delq", deletedCarQuest.Key.Serialize());
			deletedArrs.Add(deletedInfo);
		}

		data.Add("delquests", deletedArrs);
		JsonArray carsQuestsArrs = new JsonArray();
		foreach (CarQuestInfo car in CarQuests)
		{
			if(!DeletedCarQuestsManager.ContainsKey(car))
			{
				JsonObject carInfo = new JsonObject();
				carInfo.Add("carq", car.Serialize());

				carsQuestsArrs.Add(carInfo);
			}
		}

		data.Add("carquest", carsQuestsArrs);

		return data;
	}

	/// <summary>
	/// Restores the four lists, setting each one's Owner, and then the delivery state.
	/// </summary>
	public override void Deserialize(JsonObject _data)
	{
		QuestsGeneric.Deserialize(this, JSONHelper.Get<JsonObject>(_data, "gen"));
		QuestsStory.Deserialize(this, JSONHelper.Get<JsonObject>(_data, "str"));
		QuestsCharacter.Deserialize(this, JSONHelper.Get<JsonObject>(_data, "chr"));
		QuestsSpecial.Deserialize(this, JSONHelper.Get<JsonObject>(_data, "spc"));

		DeliveryRepaired = JSONHelper.Get<bool>(_data, "drep");

		premadeIndex = JSONHelper.Get<int>(_data, "pcarIndex", 0);
		if (JSONHelper.Get<JsonObject>(_data, "carqst") != null)
		{
			ActiveCarQuest = new CarQuestInfo();
			ActiveCarQuest.Deserialize(JSONHelper.Get<JsonObject>(_data, "carqst"));

			CarQuests.Add(ActiveCarQuest);
		}

		// Clearing here empties the board before the cooling and saved delivery quests are added
		// back.
		CarQuests.Clear();
		DeletedCarQuestsManager.Clear();
		JsonArray deletedArrs = JSONHelper.Get<JsonArray>(_data, "delquests");
		if (deletedArrs != null)
		{
			// Each saved cooling quest becomes a new key in DeletedCarQuestsManager with its saved
			// removal time, and is also put on the board.
			for (int i = deletedArrs.Count - 1; i >= 0; i--)
			{
				JsonObject qInfo = (JsonObject) deletedArrs[i];
				CarQuestInfo questInfo = new CarQuestInfo();
				questInfo.Deserialize(JSONHelper.Get<JsonObject>(qInfo, "delq"));

				DeletedCarQuestsManager.Add(questInfo, JSONHelper.Get<long>(qInfo, "qtime"));
				CarQuests.Add(questInfo);
			}
		}

		JsonArray carsQuestsArrs = JSONHelper.Get<JsonArray>(_data, "carquest");
		if (carsQuestsArrs != null)
		{
			for (int i = 0; i < carsQuestsArrs.Count; i++)
			{
				JsonObject carInfo = (JsonObject) carsQuestsArrs[i];
				CarQuestInfo questInfo = new CarQuestInfo();
				questInfo.Deserialize(JSONHelper.Get<JsonObject>(carInfo, "carq"));

				CarQuests.Add(questInfo);
			}
		}
	}

	/// <summary>
	/// Reacts only to the loading of this manager's own player.
	/// </summary>
	private void OnStart(Player _player)
	{
		if (_player == Player)
			OnStart();
	}

	private void OnStart(Player _player, bool _isFirstLoad)
	{
		OnStart(_player);
	}

	/// <summary>
	/// On level-up, each list begins with timeouts ignored, so newly unlocked quests can start at
	/// once.
	/// </summary>
	private void OnStartNoTimeout(Mimenia.SDK.Player _player)
	{
		if (isEnabled)
		{
			foreach (QuestList _list in AllQuests)
				_list.Begin(true);
		}
	}

	/// <summary>
	/// Reapplies the saved flag, which begins or stops every list.
	/// </summary>
	private void OnStart()
	{
		IsEnabled = isEnabled;
	}

	[Serializable]
	private class PremadeQuestItems
	{
		/// <summary>
		/// The fixed items of one premade delivery order; each item becomes one task.
		/// </summary>
		public Item[] Items;
	}

	/// <summary>
	/// One level bracket of delivery settings, read by the bracket lookups for quest count, type
	/// count and item count.
	/// </summary>
	[Serializable]
	private class LevelQuests
	{
		[Tooltip("Уровень")] public int Level;
		[Tooltip("Количество квестов")] public int QuestCount;
		[Tooltip("Максимальное количество типов айтемов в квестах")] public int MaxTypeCount;
		[Tooltip("Максимальное количество айтемов в для одного типа")] public int MaxItemCount;
	}

	[Serializable]
	public class QuestList : ISerializable<JsonObject>
	{
		public CBQuestManager Owner;
		[SerializeField]
		public QuestData[] quests = new QuestData[0];
		[HideInInspector]
		public QuestCategory Category;

		/// <summary>
		/// Quests restored from a save or chained after a finished quest. Begin drains this queue
		/// before asking GetNext.
		/// </summary>
		private readonly Queue<QuestData> queued = new Queue<QuestData>(3);
		private readonly List<QuestActionsOrder> active = new List<QuestActionsOrder>(3);
		private readonly List<QuestData> complete = new List<QuestData>();

		public bool UseQuestPending = true;

		/// <summary>
		/// Cap on this list's running plus pending quests. The manager's MaxQuestsActive caps all
		/// lists together.
		/// </summary>
		public int MaxActive = 1;
		private QuestData[] customOrder;
		public int Timeout;
		/// <summary>
		/// Set while Begin fires OnEnd, so a Begin reached from inside those handlers returns
		/// instead of firing OnEnd again.
		/// </summary>
		private bool checkInfiniteLoop;
		/// <summary>
		/// Non-null while a timeout runs, and Begin does nothing until it clears.
		/// </summary>
		private Coroutine timer;


		/// <summary>
		/// Partial saves by quest id. GetSavegame hands each one out once.
		/// </summary>
		private readonly Dictionary<int, JsonObject> __savegames = new Dictionary<int, JsonObject>(3);

		public QuestList(QuestCategory _category)
		{
			Category = _category;
		}

		public QuestData[] Quests
		{
			// The shuffled order when one exists, otherwise the configured order.
			get { return customOrder ?? quests; }
		}

		public bool IsQuestPending(QuestData _data)
		{
			return Owner.questsQueued.Contains(_data);
		}

		public QuestData QuestPending
		{
			get { return Owner.QuestPending; }
		}

		public event Action OnBegin;
		public event Action OnEnd;

		public void EraseProgress()
		{
			complete.Clear();
		}

		public bool IsComplete(QuestData _quest)
		{
			return complete.Contains(_quest);
		}
		
		/// <summary>
		/// Force complete quest without claiming a reward.
		/// Use this if quest was somehow completed and already rewarded.
		/// </summary>
		/// <param name="questData"></param>
		public void ForceCompleteQuest(QuestData questData) {
			complete.AddOnce(questData);
		}

		public void Shuffle()
		{
			// Draws quests at random without replacement from the configured array, ignoring any
			// current custom order.
			List<QuestData> questsLeft = new List<QuestData>(quests);
			List<QuestData> questsShuffled = new List<QuestData>(quests.Length);
			while (questsLeft.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, questsLeft.Count);
				questsShuffled.Add(questsLeft[index]);
				questsLeft.RemoveAt(index);
			}

			customOrder = questsShuffled.ToArray();
		}

		public void Deshuffle()
		{
			customOrder = null;
		}

		/// <summary>
		/// Starts a quest from the shared pending queue if the quest belongs to this list and both
		/// this list's cap and the manager's cap have room.
		/// </summary>
		public bool BeginPending(QuestData _quest)
		{
			if (_quest == null)
			{
				return false;
			}
			if (Quests.Contains(_quest) == false)
				return false;

			if (active.Count >= MaxActive || Owner.activeQuests.Count >= Owner.MaxQuestsActive)
			{
				return false;
			}

			BeginQuest(_quest);
			return true;
		}

		/// <summary>
		/// Fills free slots. It returns at once while a timeout runs, during a cutscene, without an
		/// owner, or for a player that is not current.
		/// </summary>
		public void Begin(bool _ignoreTimeouts = false)
		{
			if (timer != null || Owner == null || IsCutsceneActive() || !Owner.Player.IsCurrent())
				return;

			QuestData previous = null;
			// Counts this list's running quests plus its pending ones in the shared queue against
			// MaxActive, and all running plus all pending quests against the manager's cap.
			while (active.Count + Owner.questsQueued.FindAll(_m => _m.Category == Category).Count < MaxActive &&
			       Owner.activeQuests.Count + Owner.questsQueued.Count < Owner.MaxQuestsActive)
			{
				QuestData currentQuest = queued.Count > 0 ? queued.Dequeue() : null;
				if (currentQuest == null)
				{
					// A list with nothing running or completed is starting a fresh cycle. For
					// generic quests, that handler reshuffles the list.
					if (active.Count == 0 && complete.Count == 0)
					{
						OnBegin.Execute();
					}

					currentQuest = GetNext();

					if (currentQuest == null)
						break;
				}

				// Getting the same quest twice in a row means no progress, so the loop stops
				// instead of spinning.
				if (previous == currentQuest)
					break;

				previous = currentQuest;

				if (IsComplete(currentQuest))
				{
					continue;
				}

				bool badOrder = false;
				// Each objective is initialised. If any should be abandoned, the quest counts as
				// complete without running, and completing the whole list this way fires OnEnd.
				foreach (QuestActions act in currentQuest.Order.Acts)
				{
					foreach (QuestLogic logic in act.AllObjectives)
					{
						logic.InitObjectives(true);
						if (logic.ShouldAbandon())
						{
							complete.Add(currentQuest);
							if (complete.Count >= quests.Length)
							{
								if (checkInfiniteLoop)
									return;

								checkInfiniteLoop = true;
								OnEnd.Execute();
								checkInfiniteLoop = false;
								return;
							}
							else
							{
								badOrder = true;
							}
							break;
						}
					}
					if (badOrder)
						break;
				}
				if (badOrder)
					continue;

				// Quests with a partial save resume directly. Others are sent to the shared queue
				// for the player to start, unless they are already there.
				if (UseQuestPending || currentQuest.UsePending)
				{
					if (!GotSavegame(currentQuest))
					{
						if (IsQuestPending(currentQuest))
							continue;
						Owner.PendingEnqueue(currentQuest);
						continue;
					}
				}

				BeginQuest(currentQuest, _ignoreTimeouts);

				// A started timeout or a cutscene ends this pass, and Timer calls Begin again
				// later.
				if ((timer != null && !_ignoreTimeouts) || IsCutsceneActive())
					break;
			}
		}

		private bool IsCutsceneActive()
		{
			return QuestActions.IsCutsceneActive();
		}

		/// <summary>
		/// Runs a copy of the quest's order under the manager and deserializes any saved progress
		/// into it. A resumed quest never starts the timeout.
		/// </summary>
		private void BeginQuest(QuestData _currentQuest, bool _ignoreTimeouts = false)
		{
			if (_currentQuest == null || Owner.Player.IsCurrent() == false)
			{
				return;
			}

			QuestActionsOrder executing = UnityEngine.Object.Instantiate(_currentQuest.Order.gameObject)
				.GetComponent<QuestActionsOrder>();

			executing.transform.SetParent(Owner.transform, false);

			if (GotSavegame(_currentQuest))
				_ignoreTimeouts = true;

			// GetSavegame removes the entry, so only this start uses the save.
			executing.Deserialize(GetSavegame(_currentQuest));

			executing.OnStartEvent += _actions => { OnQuestStage.Execute(executing, _actions); };

			// A stop that GetReward did not mark complete grants the reward directly with
			// ProcessMethod.NoCheck: the current stage's reward, or the quest's own reward when no
			// stage is active. The order is then destroyed and its quest marked complete. If
			// another eligible quest exists and is not already queued, it is queued and all lists
			// begin again; if none exists and nothing is running, OnEnd fires.
			executing.OnStopEvent += () =>
			{
				if (!executing.IsComplete)
				{
					if (executing.Active != null)
						Player.Current.Items.AddItems(executing.Active.GetReward(), statisticTag: StatisticTag.QUEST, rejectedMethod: ProcessMethod.NoCheck);
					else
						Player.Current.Items.AddItems(_currentQuest.Reward, statisticTag: StatisticTag.QUEST, rejectedMethod: ProcessMethod.NoCheck);
				}

				OnQuestComplete.Execute(executing);

				Owner.activeQuests.Remove(executing);
				active.Remove(executing);

				UnityEngine.Object.Destroy(executing.gameObject);

				complete.Add(executing.OwnerQuest);
				_currentQuest = GetNext();
				if (_currentQuest == null && active.Count == 0)
				{
					OnEnd.Execute();
				}
				else if (_currentQuest != null && !queued.Contains(_currentQuest))
				{
					queued.Enqueue(_currentQuest);
					foreach (var _list in Owner.AllQuests)
						_list.Begin();
				}
			};

			Owner.activeQuests.Add(executing);
			active.Add(executing);

			executing.Begin();

			OnQuestBegin.Execute(executing);

			// A timeout that is already running is not restarted.
			if (!_ignoreTimeouts && Timeout > 0 && timer == null)
				timer = Owner.StartCoroutine(Timer());
		}

		private IEnumerator Timer()
		{
			WaitForSeconds yielder = new WaitForSeconds(1f);
			// Waits Timeout in Clocks.time units, checking each second, then clears timer so that
			// Begin can proceed.
			long nextQuestTime = Clocks.time + Timeout;
			while (Clocks.time < nextQuestTime)
				yield return yielder;
			timer = null;
			Begin(false);
		}

		public void Stop()
		{
			// Running orders are destroyed back to front and are not moved to complete.
			for (int i = active.Count - 1; i >= 0; --i)
				active[i].Destroy();
			active.Clear();
			// The timeout stops with the list, so a later Begin is not held back by it.
			if (timer != null)
				Owner.StopCoroutine(timer);
			timer = null;
		}

		[CanBeNull]
		public QuestActions GetCurrent()
		{
			QuestActionsOrder order = active.First(null);
			return order != null ? order.Active : null;
		}

		[NotNull]
		public List<QuestActionsOrder> GetCurrents()
		{
			return active;
		}

		[CanBeNull]
		public QuestActionsOrder GetActive(QuestData _data)
		{
			if (_data == null)
				return null;
			return active.Find(t => t.OwnerQuest == _data);
		}

		/// <summary>
		/// Requires the player's level and every non-null required quest to be complete: in this
		/// list when the required quest has the same category, and in any list otherwise.
		/// </summary>
		private bool CheckConditions(QuestData _data)
		{
			if (Player.Current.level < _data.Level)
				return false;

			foreach (QuestData need in _data.RequiredQuests)
			{
				if (need == null)
				{
					continue;
				}
				
				if (need.Category == Category)
				{
					if (complete.Contains(need))
					{
						continue;
					}
				}
				else
				{
					bool found = false;
					foreach (QuestList list in Owner.AllQuests)
					{
						if (list.complete.Contains(need))
						{
							found = true;
							break;
						}
					}
					if (found)
					{
						continue;
					}
				}

				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the first quest in Quests order that passes CheckConditions and is not running,
		/// complete, locally queued or pending in the manager.
		/// </summary>
		public QuestData GetNext()
		{
			for (int i = 0; i < Quests.Length; i++)
			{
				var quest = Quests[i];
				if (CheckConditions(quest) &&
				    active.Find(t => t.OwnerQuest == quest) == null &&
				    complete.Find(t => t == quest) == null &&
				    !queued.Contains(quest) &&
				    !IsQuestPending(quest))
					return quest;
			}
			return null;
		}

		/// <summary>
		/// Writes the completed ids under c, including running orders already marked complete, and
		/// the custom order under o. Under s it writes each incomplete running order's save tagged
		/// with _i, plus a bare _i entry for each locally queued quest. An error in one entry is
		/// logged and that entry is skipped.
		/// </summary>
		public JsonObject Serialize()
		{
			JsonObject ret = new JsonObject();

			JsonArray compactComplete = new JsonArray(complete.Count + active.Count);
			foreach (QuestData c in complete)
			{
				compactComplete.Add(c.id);
			}

			foreach (var data in active)
			{
				try
				{
					if (data.IsComplete)
						compactComplete.Add(data.OwnerQuest.id);
				}
				catch (Exception)
				{
					if (ReferenceEquals(data, null))
					{
						Debug.LogError("Quest from active list is null. Saves may become currupt");
						continue;
					}
					if (ReferenceEquals(data.OwnerQuest, null))
					{
						Debug.LogError("Quest's OwnerQuest is not specified for some weird reason.");
						continue;
					}
				}
			}
			ret["c"] = compactComplete;

			if (customOrder != null)
			{
				JsonArray customOrderArray = new JsonArray(customOrder.Length);
				foreach (QuestData _data in customOrder)
				{
					if (ReferenceEquals(_data, null))
					{
						Debug.LogError("Null quests in custom quest order!");
					}
					else
						customOrderArray.Add(_data.id);
				}
				ret["o"] = customOrderArray;
			}

			JsonArray arrayOfActive = new JsonArray(active.Count + queued.Count);

			foreach (QuestActionsOrder _activeQuest in active)
			{
				JsonObject partialSave = null;
				try
				{
					if (_activeQuest.IsComplete)
						continue;

					partialSave = _activeQuest.Serialize() ?? new JsonObject();
					partialSave["_i"] = _activeQuest.OwnerQuest.id;
					arrayOfActive.Add(partialSave);
				}
				catch (Exception)
				{
					if (ReferenceEquals(_activeQuest, null))
					{
						Debug.LogError("Quest from active list is null. Saves may become currupt");
						continue;
					}
					if (ReferenceEquals(partialSave, null))
					{
						Debug.LogError("Trying to serialize inactive quest! What is it doing in active quest's list?");
						continue;
					}
					if (ReferenceEquals(_activeQuest.OwnerQuest, null))
					{
						Debug.LogError("Quest's OwnerQuest is not specified for some weird reason.");
						continue;
					}
					Debug.LogError("Unknown error!");
				}
			}

			foreach (QuestData _data in queued)
			{
				arrayOfActive.Add(new JsonObject {{"_i", _data.id}});
			}
			ret["s"] = arrayOfActive;

			return ret;
		}

		public void Deserialize(CBQuestManager _owner, JsonObject _data)
		{
			Owner = _owner;
			Deserialize(_data);
		}

		private JsonObject GetSavegame(QuestData _quest, bool _removeData = true)
		{
			if (_quest == null)
				return null;

			JsonObject ret;
			if (__savegames.TryGetValue(_quest.id, out ret))
			{
				if (_removeData)
					__savegames.Remove(_quest.id);
				return ret;
			}
			return null;
		}

		private bool GotSavegame(QuestData _quest)
		{
			if (_quest == null)
				return false;
			return __savegames.ContainsKey(_quest.id);
		}

		/// <summary>
		/// Stops the list, then rebuilds the completed quests, the custom order and the queued
		/// saves. Ids missing from QuestDatabase are dropped. Every s entry, even a bare _i one,
		/// becomes a savegame, so on the next Begin those quests resume directly, without the
		/// pending queue and without starting the timeout.
		/// </summary>
		public void Deserialize(JsonObject _data)
		{
			Stop();

			JsonArray arrayOfComplete = JSONHelper.Get<JsonArray>(_data, "c");

			complete.Clear();

			if (arrayOfComplete != null)
				foreach (object savedId in arrayOfComplete)
				{
					QuestData savedQuest = QuestDatabase.Instance[savedId.Cast(-1)];
					if (savedQuest != null)
						complete.Add(savedQuest);
				}


			JsonArray arrayOfOrder = JSONHelper.Get<JsonArray>(_data, "o");
			if (arrayOfOrder != null)
			{
				List<QuestData> order = new List<QuestData>(arrayOfOrder.Count);
				for (int i = arrayOfOrder.Count - 1; i >= 0; --i)
				{
					QuestData questData = QuestDatabase.Instance[arrayOfOrder[i].Cast(0)];
					if (questData == null)
					{
						Debug.LogError("Failed to load custom quest order! Quest with id " + arrayOfOrder[i].Cast(0) + " not found!");
						continue;
					}
					order.Add(questData);
				}

				customOrder = order.ToArray();
			}
			else
				customOrder = null;

			active.Clear();

			queued.Clear();
			__savegames.Clear();
			JsonArray arrayOfActive = JSONHelper.Get<JsonArray>(_data, "s");
			if (arrayOfActive != null)
			{
				foreach (JsonObject jsonObject in arrayOfActive)
				{
					QuestData savedQuest = QuestDatabase.Instance[JSONHelper.Get<int>(jsonObject, "_i", -1)];
					// Each quest id is kept only once.
					if (savedQuest == null || __savegames.ContainsKey(savedQuest.id) || queued.Contains(savedQuest))
						continue;

					queued.Enqueue(savedQuest);
					__savegames.Add(savedQuest.id, jsonObject);
				}
			}
		}
	}
}
