/*
 * Manages the board's order list. Update keeps ActiveQuests filled up to MaxTasks with quests from
 * randomly chosen TaskDatabase generators, and gives a slot a new quest once a rejected quest's
 * regeneration time has passed. Completing an order moves its item rewards into pendingReward and
 * generates a replacement for the same slot. The reward waits in the safe, whose Animator sits on
 * the port entity, until DropPendingReward pays it out. Active quests, pending rewards and the
 * payout counter are saved to and restored from JSON.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK.Quests
{
    /// <summary> Обычные заказы </summary>
    public class QuestManagerBoard : QuestManagerBasic
    {
        public const string NameShort = "pq";
        public const string NameFull = "BoardQuests";

        /// <summary> Дефолтное количество заказов, без апгрейдов </summary>
        [SerializeField, Tooltip("Дефолтное кол-во заказов")] private int initialTasks;
        /// <summary> Список левелов с доп заказов </summary>
        [SerializeField, Tooltip("Уровни на которых кол-во заказов увеличивается")] private List<int> taskUpgrades = new List<int>();
        /// <summary> Уникальные заказы </summary>
        [SerializeField, Tooltip("Настройки специальных квестов")] private List<SpecialQuest> SpecialQuests = new List<SpecialQuest>();
        /// <summary>
        /// Delay added to the current clock when a quest is force-rejected; Update replaces the
        /// quest once that time has passed.
        /// </summary>
        [SerializeField, Tooltip("Время созревания удаленного заказа")] private int taskRegenTime = 600;
        /// <summary>
        /// TaskDatabase ids; each new quest picks one at random, so the list must not be empty
        /// whenever a quest is generated.
        /// </summary>
        [SerializeField, Id(typeof(TaskDatabase))] private List<int> generators = new List<int>();

        [Tooltip("Количество айтемов, вызывающее генерацию специальных квестов")]
        public int minOverflowCount = 30;
        /// <summary> Anim for reward </summary>
        private Animator _safe;
        /// <summary>
        /// Items waiting in the safe: filled by complete or SetFirstReward, emptied by
        /// DropPendingReward, saved under "rew".
        /// </summary>
        [HideInInspector] public List<Item> pendingReward = new List<Item>();
        [Tooltip("первая награда")] public List<Item> firstReward = new List<Item>();
        /// <summary>
        /// Incremented each time ShowSafe shows a waiting reward; saved under "first".
        /// </summary>
        public int questCount;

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
            return QuestType.Board;
        }

        /// <summary>
        /// Looks up the Animator lazily, including inactive children, and caches it. While the port
        /// entity or its view is missing it returns null and tries again on the next access.
        /// </summary>
        private Animator safe
        {
            get
            {
                if (_safe != null) return _safe;
                var entity = GetTarget(); 
                if (entity != null && entity.ViewGameObject != null)
                    _safe = entity.ViewGameObject.GetComponentInChildren<Animator>(true);
                return _safe;
            }
        }

        public int GetTastRegenTime { get { return taskRegenTime; } }
        /// <summary>
        /// Orders are ready only while the flying ship is available, on top of the base conditions.
        /// </summary>
        public override bool isReady { get { return FlyingShip.instance.available && base.isReady; } }

        /// <summary>
        /// Appends rather than replaces, so it adds to any reward already waiting.
        /// </summary>
        public void SetFirstReward()
        {
            pendingReward.AddRange(firstReward);
        }

        /// <summary>
        /// Does nothing unless a reward is waiting and the safe animator exists; on the ship's
        /// first visit the camera is also moved to the port.
        /// </summary>
        public void ShowSafe()
        {
            if(pendingReward.Count > 0 && safe != null)
            {
                if(FlyingShip.instance.IsFirst)
                    GameCamera.instance.ShowObject(GetTarget().ViewObjectTransform);
                safe.Play("wait");
                onGotReward.Execute();
                questCount++;
            }
        }

        /// <summary>
        /// Example: initialTasks 3, taskUpgrades [5, 10, 15] and level 12 give 3 + 2 = 5. The loop
        /// stops at the first upgrade above the level, so taskUpgrades must be in ascending order.
        /// Below appearLevel there are no orders at all.
        /// </summary>
        public int MaxTasks
        {
            get
            {
                if(Player.level < appearLevel)
                    return 0;
                int result = initialTasks;
                for(int i = 0; i < taskUpgrades.Count && taskUpgrades[i] <= Player.level; i++)
                    result++;
                return result;
            }
        }

        /// <summary>
        /// The first active quest still in the None state, or null when there is none.
        /// </summary>
        public QuestInfo CurrentQuest
        {
            get
            {
                return ActiveQuests.Find(x => x.state == QuestState.None);
            }
        }

        void Update()
        {
            // Nothing is generated until the current player's data is loaded.
            if(!Player.Loaded || !Player.IsCurrent()) return;
            int rowNow = MaxTasks;
            // Tops the list up to the limit; the loop relies on GenerateQuest adding the new quest
            // to ActiveQuests.
            while(ActiveQuests.Count < rowNow)
            {
                QuestInfo newQuest = GenerateQuest(TaskDatabase.instance[generators[UnityEngine.Random.Range(0, generators.Count)]]);
                onQuestNew.Execute(newQuest);
            }

            // A positive time marks a quest rejected through forceReject; once the clock passes
            // it, the slot gets a fresh quest.
            for(int i = 0; i < ActiveQuests.Count; i++)
                if(ActiveQuests[i].time > 0 && ActiveQuests[i].time < Clocks.time)
                {
                    QuestInfo quest = GenerateQuest(TaskDatabase.instance[generators[UnityEngine.Random.Range(0, generators.Count)]]);
                    // Takes the fresh quest out of the list first, so it ends up only in slot i
                    // and the other slots keep their order.
                    ActiveQuests.Remove(quest);
                    ActiveQuests[i] = quest;
                    onQuestNew.Execute(ActiveQuests[i]);
                }
        }

        #region Utilities
        public override bool complete(QuestInfo quest)
        {
            // Only the latest completed quest's item rewards are kept; other reward types are not
            // added here.
            pendingReward.Clear();
            foreach(QuestReward reward in quest.rewards)
                if(reward.type == QuestRewardType.Items)
                    pendingReward.Add(new Item(reward.itemID, reward.itemCount));

            // Premade quests are recorded by ComplexID in completePremades.
            if (quest is PremadeQuest)
                completePremades.Add((quest as PremadeQuest).ComplexID);

            quest.SetComplete();
            // The replacement is generated with the freed index, so the new order is tied to the
            // same board position.
            int index = ActiveQuests.IndexOf(quest);
            if(index >= 0)
            {
                ActiveQuests.RemoveAt(index);
                GenerateQuest(TaskDatabase.instance[generators[UnityEngine.Random.Range(0, generators.Count)]], index);
            }
            onQuestComplete.Execute(quest);
            return true;
        }

        /// <summary>
        /// Returns false and does nothing when no reward is waiting. Coins are split out and added
        /// with the Drop display, while all other items use Normal. The list is cleared afterwards,
        /// so a second call pays nothing.
        /// </summary>
        public bool DropPendingReward()
        {
            if(pendingReward != null && pendingReward.Count > 0)
            {
                List<Item> coins = pendingReward.FindAll(x => x.id == Player.Items.Coins.id);
                foreach (Item item in coins)
                    pendingReward.Remove(item);
                Player.Items.AddItems(pendingReward, FlyingShip.instance.gameObject, StatisticTag.RECIPE, ProcessMethod.NoCheck, DisplayType.Normal);
                Player.Items.AddItems(coins, FlyingShip.instance.gameObject, StatisticTag.RECIPE, ProcessMethod.NoCheck, DisplayType.Drop);
                pendingReward.Clear();
                if(safe != null)
                    safe.Play("collect");
                AudioController.Play("coin");
                onCollect.Execute();
                // The first payout clears IsFirst and queues the orders window to open two seconds
                // later.
                if (FlyingShip.instance.IsFirst)
                {
                    FlyingShip.instance.IsFirst = false;
                    GUIManager.Instance.CallTimeout(() =>
                    {
                        GUIManager.Instance.OpenWindowQueued<UIOrdersInterface>();
                    }, 2f);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Для обнуления таймера генерации и немедленной повторной генерации заказа
        /// </summary>
        /// <param name="quest"></param>
        public void SpeedUpQuest(QuestInfo quest, int index)
        {
            // Uses the quest's current position, falling back to the given index when the quest is
            // no longer in the list.
            int idx = ActiveQuests.IndexOf(quest) < 0 ? index : ActiveQuests.IndexOf(quest);

            QuestInfo newQuest = GenerateQuest(TaskDatabase.instance[generators[UnityEngine.Random.Range(0, generators.Count)]]);
            // Same removal as in Update, so the new quest occupies only slot idx.
            ActiveQuests.Remove(newQuest);
            ActiveQuests[idx] = newQuest;
            onQuestNew.Execute(newQuest);
        }

        /// <summary>
        /// Fails only for a quest that is not on the board; the quest itself is not removed.
        /// </summary>
        public override bool tryReject(QuestInfo quest)
        {
            if(!ActiveQuests.Contains(quest))
                return false;
            if (quest is PremadeQuest)
                completePremades.Add(((PremadeQuest)quest).ComplexID);
            return true;
        }

        public override void forceReject(QuestInfo quest)
        {
            if(!tryReject(quest))return;
            // The quest stays in place, stamped with a regeneration time that Update checks.
            quest.time = Clocks.time + taskRegenTime;
            onQuestReject.Execute(quest);
        }

        /// <summary>
        /// Returns the first Challenge-complexity quest, or null.
        /// </summary>
        public QuestInfo GetSpecialQuest()
        {
            foreach(var quest in ActiveQuests)
                if(quest.complex == QuestComplexity.Challenge)
                    return quest;

            return null;
        }

        #endregion

        #region Serialization
        /// <summary>
        /// Every board quest targets the player's port entity, whatever quest is passed.
        /// </summary>
        public override Entities.EntityBase GetTarget(QuestInfo _quest = null)
        {
            return Player.Entities.GetEntity<EntityPort>();
        }

        public override JsonObject Serialize()
        {
            JsonObject result = base.Serialize();
            JsonArray array = new JsonArray();
            foreach(QuestInfo quest in ActiveQuests)
                array.Add(quest.Serialize());
            result.Add("act", array);
            // "rew" is written only when something is waiting; Deserialize treats a missing key as
            // no reward.
            if(pendingReward != null && pendingReward.Count > 0)
            {
                JsonArray rewards = new JsonArray();
                foreach(Item item in pendingReward)
                    rewards.Add(item.Serialize());
                result.Add("rew", rewards);
            }
            result.Add("first", questCount);
            return result;
        }

        public override void BeforeDeserialize()
        {
            base.BeforeDeserialize();
            // Cleared so that Deserialize adds loaded rewards to an empty list.
            pendingReward.Clear();
        }

        public override void Deserialize(JsonObject _data)
        {
            JsonArray array = JSONHelper.Get<JsonArray>(_data, "act");
            if(array != null)
            {
                // Loading stops once the list reaches MaxTasks, which drops extra saved quests;
                // entries that fail to load are skipped.
                int count = MaxTasks;
                foreach(JsonObject obj in array)
                {
                    QuestInfo qst = LoadQuest(obj);
                    if (qst == null)
                        continue;
                    ActiveQuests.Add(qst);
                    if(ActiveQuests.Count >= count)
                        break;
                }
            }
            array = JSONHelper.Get<JsonArray>(_data, "rew");
            if(array != null)
                foreach(JsonObject obj in array)
                    pendingReward.Add(new Item(obj));

            // Defaults to 0 when the key is missing.
            questCount = JSONHelper.Get(_data, "first", 0);
            base.Deserialize(_data);
        }
        #endregion
    }
}
