/*
 * Runs the boat delivery orders. A nine-slot ActiveQuests grid holds three groups of three crates;
 * each group is one generated quest plus clones, and null marks an empty crate. currentTimer
 * encodes the phase by its sign: positive is the time the docked boat leaves, negative is minus
 * the time it returns, and Update flips it when the clock passes that value. Nothing runs until
 * the boat is repaired with RepairItems, taken from the inventory or bought through Payment. Each
 * finished crate pays at once. When every crate is done, a fixed experience bonus is paid, the
 * boat is sent away and a new grid is generated.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK.Quests
{
    public class QuestManagerBoat : QuestManagerBasic
    {
	    public const string NameShort = "bq";
		public const string NameFull = "BoatQuests";
	    /// <summary>
	    /// Number of groups in the crate grid, and of slots in each group.
	    /// </summary>
	    private const int differentItems = 3;

        [SerializeField] private int initialCrates;
        [SerializeField] private List<int> crateUpgrades;
        public int timeToBuild = 129600;
        public Action onFullLoad;
        [SerializeField] private int taskRegenTime;
        [SerializeField] private int taskActiveTime;
        public Item[] RepairItems;
        public List<QuestReward> Bonus = new List<QuestReward>();

        /// <summary>
        /// Positive while the boat is docked (its leave time), negative while it is away (minus its
        /// return time), and -1 before the first cycle.
        /// </summary>
        [NonSerialized] public long currentTimer = -1;
	    public static event Action<QuestManagerBoat> OnRepaired;

        public override string GetNameShort()
        {
            return NameShort;
        }

        public override string GetNameFull()
        {
            return NameFull;
        }

        public override QuestType GetQuestType()
        {
            return QuestType.Boat;
        }

        /// <summary>
        /// Quests count as ready only while the boat is docked, available and repaired.
        /// </summary>
        public override bool isReady { get { return currentTimer > 0 && Boat.instance.available && IsRepaired; } }
        public override bool hideQuests { get { return Player.level < appearLevel || !isReady; } }

        /// <summary>
        /// Example: initialCrates 4, crateUpgrades [3, 6, 9] and player level 7 give 4 + 2 = 6. The
        /// loop stops at the first upgrade above the level, which is why Awake sorts crateUpgrades.
        /// </summary>
        public int CrateCount
        {
            get
            {
                if(Player.Current.level < appearLevel)
                    return 0;
                int rowNow = initialCrates;
                for(int i = 0; i < crateUpgrades.Count && crateUpgrades[i] <= Player.Current.level; i++)
                    rowNow++;
                return rowNow;
            }
        }

        /// <summary>
        /// Crates per group before the random extras, clamped to 1..3. Example: a CrateCount of 4
        /// gives 4 / 3 = 1, 7 gives 2, and 12 gives 4, clamped to 3.
        /// </summary>
        public int MinCrates
        {
            get { return Mathf.Min(differentItems, Mathf.Max(CrateCount / differentItems, 1)); }
        }

        /// <summary>
        /// Counts filled crates; null slots are empty.
        /// </summary>
        private int ActiveQuestCount()
        {
            var result = 0;

            foreach (var quest in ActiveQuests)
            {
                if (quest != null)
                    result++;
            }

            return result;
        }

        public bool IsRepaired { get; private set; }

        /// <summary>
        /// Once the boat is repaired, it returns true. If the items cannot be removed, it opens
        /// Payment and returns false. The payment callback calls again with _forced true, which
        /// marks the boat repaired without removing items.
        /// </summary>
        public bool TryRepair(bool _forced = false)
        {
            if (IsRepaired)
                return true;

            if (!Player.Items.RemoveItems(RepairItems, FlyingShip.instance.gameObject, StatisticTag.REPAIR))
                if (!_forced)
                {
                    Payment.Pay(RepairItems, Plugins.StatisticTag.REPAIR, delegate { TryRepair(true); }, null, FlyingShip.instance.gameObject);
                    return false;
                }

            IsRepaired = true;
            OnRepaired.Execute(this);
            
            onUpdate.Execute();
            return true;
        }
        
        /// <summary>
        /// At least three boat generators are needed so that each group gets a different one; each
        /// chosen generator is removed from the local list to prevent repeats.
        /// </summary>
        public void GenerateQuests()
        {
            if (Player.level < appearLevel)
                return;
            List<DatabaseEntry> generators = TaskDatabase.instance.GetByCategory(QuestType.Boat);
            if (generators.Count < differentItems)
            {
                Debug.LogError("Error! Boat generators not found!");
                return;
            }

            // Fresh nine-slot grid, replacing the old list rather than clearing it.
            ActiveQuests = new List<QuestInfo>
            {
                null, null, null,
                null, null, null,
                null,  null, null
            };
            int minCrateCount = MinCrates;
            for (int i = 0; i < differentItems; i++)
            {
                int index = UnityEngine.Random.Range(0, generators.Count);
                // Slot 0, 3 or 6 holds the group's generated quest; the next minCrateCount - 1
                // slots are clones of it.
                ActiveQuests[i * differentItems] =
                    GenerateQuest(generators[index] as TaskData, i * differentItems);
                generators.RemoveAt(index);
                for (int j = 1; j < minCrateCount; j++)
                    ActiveQuests[i * differentItems + j] = ActiveQuests[i * differentItems].Clone();
            }

            // Example: a CrateCount of 5 gives MinCrates 1, so 3 slots are filled and 2 extra
            // crates remain. Each pass picks a random group and adds a clone only if that group
            // has fewer than 3 crates, so two groups each get a second crate or one group gets
            // both.
            int currentlyFilled = minCrateCount * differentItems;
            int relaxedCrates = CrateCount - currentlyFilled;
            List<int> subIndices = new List<int>{minCrateCount, minCrateCount, minCrateCount};
            // Ends when the extra crates run out or the grid is full, so a CrateCount above 9
            // still yields 9 crates.
            while (relaxedCrates > 0 && currentlyFilled < 9)
            {
                int rand = UnityEngine.Random.Range(0, differentItems);
                if (subIndices[rand] < differentItems)
                {
                    ActiveQuests[rand * differentItems + subIndices[rand]] =
                        ActiveQuests[rand * differentItems].Clone();
                    subIndices[rand]++;
                    relaxedCrates--;
                    currentlyFilled++;
                }
            }

            // The all-complete bonus is a fixed 100 of the experience item, paid in
            // checkAllComplete.
            Bonus.Clear();
            QuestReward reward = new QuestReward();
            reward.type = QuestRewardType.Items;
            reward.itemID = ItemDatabase.instance.expId;
            reward.itemCount = 100;
            Bonus.Add(reward);
            // Raised with null instead of a single quest.
            onQuestNew.Execute(null);
        }

        private void Update()
        {
            // Waits while the absolute timer value is still ahead of the clock, so the rest runs
            // only at a phase change.
            if (!Player.Current.Loaded || Mathf.Abs((float) currentTimer) > Clocks.time ||
                Player.Current.level < appearLevel || !IsRepaired)
                return;
            // Docked time has run out: the crates are dropped and the return time is stored as a
            // negative value. Example: clock 1000 and taskRegenTime 300 give currentTimer -1300.
            if (currentTimer > 0)
            {
                ActiveQuests.Clear();
                Bonus.Clear();
                currentTimer = -(Clocks.time + taskRegenTime);
            }
            else
            {
                // The return time has been reached, or the timer is still the initial -1: the boat
                // is summoned for taskActiveTime.
                currentTimer = Clocks.time + taskActiveTime;
                Boat.instance.Summon(()=> onUpdate.Execute(), 1);
            }
            // After the clear above, the count is zero, so a new grid is prepared while the boat
            // is away.
            if (ActiveQuestCount() <= 0)
                GenerateQuests();
        }

        /// <summary>
        /// Each crate's item rewards are given right away, and the all-complete check runs after
        /// every completion.
        /// </summary>
        public override bool complete(QuestInfo quest)
        {
            List<Item> items = new List<Item>();

            foreach (QuestReward reward in quest.rewards)
                if (reward.type == QuestRewardType.Items)
                    items.Add(new Item(reward.itemID, reward.itemCount));
            Player.Current.Items.AddItems(items,
                FlyingShip.instance.gameObject, StatisticTag.QUEST, ProcessMethod.NoCheck, DisplayType.Normal);
            quest.SetComplete();
            onQuestComplete.Execute(quest);
            checkAllComplete();
            return true;
        }

        /// <summary>
        /// Only while the boat is away: starts the docked phase now instead of waiting for the
        /// return time.
        /// </summary>
        public void SummonBoatNow()
        {
            if (currentTimer < 0)
            {
                currentTimer = Clocks.time + taskActiveTime;
                Boat.instance.Summon(()=> onUpdate.Execute(), 2);
            }
        }

        /// <summary>
        /// Returns false if any non-null crate is incomplete; an empty list counts as all complete.
        /// Otherwise it pays Bonus, resets the cycle to the away phase, sends the boat and
        /// generates the next grid.
        /// </summary>
        public bool checkAllComplete()
        {
            if (ActiveQuests == null)
                return false;
            foreach (QuestInfo quest in ActiveQuests)
                if (quest != null && quest.state != QuestState.Complete)
                    return false;
            List<Item> items = new List<Item>();
            foreach (QuestReward reward in Bonus)
                if (reward.type == QuestRewardType.Items)
                    items.Add(new Item(reward.itemID, reward.itemCount));
            Player.Current.Items.AddItems(items,
                null, StatisticTag.QUEST, ProcessMethod.NoCheck, DisplayType.Normal);

            ActiveQuests.Clear();
            Bonus.Clear();
            currentTimer = -(Clocks.time + taskRegenTime);
            Boat.instance.Send();
            onUpdate.Execute();
            onFullLoad.Execute();
            GenerateQuests();
            return true;
        }

        protected override void Awake()
        {
            base.Awake();
            // Sorted so that the early-stopping loop in CrateCount sees the levels in ascending
            // order.
            crateUpgrades.Sort();
        }
        
        protected override void OnDestroy()
        {
        }

        #region Serialization
        public override Entities.EntityBase GetTarget(QuestInfo _quest = null)
        {
            // The target entity is looked up by its name.
            return Player.Entities.GetEntity("Desk_ship");
        }

        public override JsonObject Serialize()
        {
            JsonObject result = new JsonObject();
            JsonArray actQ = new JsonArray();
            foreach (QuestInfo quest in ActiveQuests)
                actQ.Add(quest != null ? quest.Serialize() : new JsonObject());
            result.Add("act", actQ);

            result["rep"] = IsRepaired;

            result.Add("time", currentTimer);
            return result;
        }

        public override void BeforeDeserialize()
        {
            base.BeforeDeserialize();
            Bonus.Clear();
        }

        public override void Deserialize(JsonObject _data)
        {
            base.Deserialize(_data);
            JsonArray array = JSONHelper.Get<JsonArray>(_data, "act");
            if (array != null)
            {
                foreach (JsonObject obj in array)
                {
                    // An empty object restores an empty slot as null.
                    if (obj.Count > 0)
                        ActiveQuests.Add(LoadQuest(obj));
                    else
                        ActiveQuests.Add(null);
                }
                // The bonus is not saved; it is rebuilt with the same 100 experience whenever
                // crates are loaded.
                QuestReward reward = new QuestReward();
                reward.type = QuestRewardType.Items;
                reward.itemID = ItemDatabase.instance.expId;
                reward.itemCount = 100;
                Bonus.Add(reward);
            }

            IsRepaired = JSONHelper.Get(_data, "rep", false);
            currentTimer = JSONHelper.Get(_data, "time", -1L);
            // A docked phase that ended while offline becomes the away phase, counted from the
            // saved leave time. Example: a saved 1000, taskRegenTime 200 and clock 1500 give
            // -1200. That return time has already passed, so the next Update summons the boat.
            if(currentTimer > 0 && currentTimer <= Clocks.time)
                currentTimer = -(currentTimer + taskRegenTime);
        }

        #endregion
    }
}
