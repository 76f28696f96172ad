/*
 * Defines quest data and the per-player component that hands out, tracks and finishes quests.
 * QuestTask and QuestReward describe what items a quest asks for and what it pays out. QuestInfo
 * groups them with a state and an opening time, and caches its own JSON form until it is marked
 * changed. PremadeQuest is a quest defined in a database whose saved JSON carries only task
 * progress, state and time. QuestManagerBasic keeps ActiveQuests and the ComplexIDs of finished
 * premades, and it offers premades before generating a quest from a TaskData. Its per-instance
 * events are forwarded to the static global ones by handlers added in Awake.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Sound;
using Mimenia.SDK.Tools;
using Mimenia.SDK.UI;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
// ReSharper disable SuggestVarOrType_SimpleTypes
// ReSharper disable SuggestVarOrType_Elsewhere
// ReSharper disable SuggestVarOrType_BuiltInTypes

namespace Mimenia.SDK.Quests {
	[Serializable]
	public class QuestTask {
		///<summary>What exactly NPC needs to do with the item.</summary>
		public QuestTaskType type;
		///<summary><see cref="ItemData"/> to interact with.</summary>
		[TypeSwitch(typeof(ItemDatabase))] public int   itemID;
		///<summary>How many <see cref="ItemData"/> was interacted with.</summary>
		public             int itemCount = 1;

		public QuestTask() {}

		/// <summary>
		/// A task built from an item and count is always an Items_Get task; the parameterless
		/// constructor leaves type at the enum default.
		/// </summary>
		public QuestTask(int _itemId, int _count) {
			itemID    = _itemId;
			itemCount = _count;
			type      = QuestTaskType.Items_Get;
		}
		public QuestTask(Item _item) : this(_item.id, (int)_item.Count) {}
		public QuestTask(ItemData _item, int _count) : this(_item.id, _count) {}

		/// <summary>
		/// <see cref="ItemData"/> to interact with.
		/// </summary>
		public ItemData Data {
			get { return ItemDatabase.instance[itemID]; }
		}
		/// <summary>
		/// Entity to interact with
		/// </summary>
		public Item Item {
			// Builds a new Item on every read, so changes to the returned Item do not reach itemID
			// or itemCount.
			get { return new Item(Data, itemCount); }
		}

		///<summary>How many <see cref="ItemData"/> was interacted with.</summary>
		[NonSerialized]
		protected int _progress;
		/// <inheritdoc cref="_progress"/>
		public int progress {
			// For task types whose progress is saved, the stored field is returned; for the rest,
			// progress is read live from QuestConnections and the setter does nothing, so values
			// written during load are dropped for those types.
			get { return QuestConnections.NeedSaveProgress(type) ? _progress : QuestConnections.GetTaskProgress(this); }
			set {
				if(QuestConnections.NeedSaveProgress(type))
					_progress = value;
			}
		}
		public override string ToString() {
			return string.Concat(type, ", need ", ItemDatabase.instance[itemID].name, " x ", itemCount, ". Progress: ", progress);
		}

		public static explicit operator Item(QuestTask _info) {
			return new Item(_info.itemID, _info.itemCount);
		}
	}

	[Serializable]
	public class QuestReward {
		///<summary>What player needs to do with the item.</summary>
		public QuestRewardType type;
		///<summary><see cref="ItemData"/> to interact with.</summary>
		[TypeSwitch(typeof(ItemDatabase))] public int    itemID;
		///<summary>How many <see cref="ItemData"/> was interacted with.</summary>
		public int itemCount = 1;

		///<summary>Should player see reward while active?</summary>
		public QuestRewardVisibility visibility;

		public QuestReward() {}

		/// <summary>
		/// Item-based rewards always start as QuestRewardType.Items, with visibility left at its
		/// default.
		/// </summary>
		public QuestReward(int _itemId, int _count) {
			itemID    = _itemId;
			itemCount = _count;
			type      = QuestRewardType.Items;
		}

		public QuestReward(Item _item) : this(_item.id, (int)_item.Count) {}

		public QuestReward(ItemData _item, int _count) : this(_item.id, _count) {}


		/// <summary>
		/// <see cref="ItemData"/> to interact with.
		/// </summary>
		public ItemData Data {
			get { return ItemDatabase.instance[itemID]; }
		}
		/// <summary>
		/// Entity to interact with
		/// </summary>
		public Item Item {
			get { return new Item(itemID, itemCount); }
		}

		public override string ToString() {
			return string.Concat(type, ", recieve ", ItemDatabase.instance[itemID].name, " x ", itemCount);
		}

		/// <summary>
		/// Keys match Serialize: t type, i item id, c count, v visibility. A null object leaves
		/// every field as it was, and a missing key reads as zero.
		/// </summary>
		public virtual void Deserialize(JsonObject data) {
			if(data == null) return;

			type       = (QuestRewardType)data.Get("t", (byte)0);
			itemID     = data.Get("i", 0);
			itemCount  = data.Get("c", 0);
			visibility = (QuestRewardVisibility)data.Get("v", (byte)0);
		}

		public virtual JsonObject Serialize() {
			var data = new JsonObject();

			data.Add("t", type);
			data.Add("i", itemID);
			data.Add("c", itemCount);
			data.Add("v", visibility);

			return data;
		}
	}

	[Serializable]
	public class QuestInfo : ISerializable<JsonObject> {
		public QuestType  type;
		public byte       questGiver;
		public List<QuestTask>    tasks = new List<QuestTask>();
		public List<QuestReward>  rewards = new List<QuestReward>();
		public QuestState state;

		private QuestComplexity _complex;

		public bool IsSkipable = true;

		/// <summary>
		/// Db entry for this task. Uses js: TaskDatabase
		/// </summary>
		[HideInInspector]
		public int OwnerID = -1;

		/// <summary>
		/// For premade quests. Uses js: Main quest for task getter, equal to ID in quest database for premade
		/// </summary>
		public short ID = -1;

		/// <summary>
		/// Packs OwnerID and ID into one int; see MakeComplexID for the layout.
		/// </summary>
		public int ComplexID {
			get { return MakeComplexID(ID, OwnerID); }
		}

		/// <summary>
		/// The upper 16 bits hold owner+1 and the lower 16 hold the quest id. For example, owner 3
		/// and id 5 give (4&lt;&lt;16)|5 = 262149, and GetOwnerID(262149) = 4-1 = 3 while
		/// GetQuestID gives 5. Owner -1 yields the bare id, which decodes back to owner -1. The
		/// values only decode back when _id is within 0..65535.
		/// </summary>
		public static int MakeComplexID(int _id, int _owner) {
			return ((_owner + 1) << 16) | _id;
		}

		public static int GetOwnerID(int _id) {
			return (_id >> 16) - 1;
		}

		public static TEntry GetOwner<TEntry>(Database _db, int _id) where TEntry : DatabaseEntry {
			return _db[GetOwnerID(_id)] as TEntry;
		}

		public static int GetQuestID(int _id) {
			return _id & 65535;
		}


		///<summary>When quest will be open. -1 - available instantly</summary>
		///<remarks>Serialized</remarks>
		[NonSerialized]
		private long _time = -1;

		/// <summary>
		/// Any write marks the serialization cache stale, so the next Serialize rebuilds it.
		/// </summary>
		public long time {
			get { return _time; }
			set {
				_time = value;
				changed = true;
			}
		}

		///<summary>If a player has collected all the resources - quest can be completed</summary>
		public bool IsComplete {
			get { return state == QuestState.Complete; }
			// Assigning false sets Active, not the state the quest was in before.
			set { state = value ? QuestState.Complete : QuestState.Active; }
		}

		/// <summary>
		/// Sets state to None rather than Active, and marks the cache stale.
		/// </summary>
		public void SetCurrent() {
			state   = QuestState.None;
			changed = true;
		}

		public void SetComplete() {
			state   = QuestState.Complete;
			changed = true;
		}

		///<summary>If a player has collected all the resources - player can complete quest and return for reward</summary>
		public bool ready {
			// Only an Active quest can be ready, and it is ready when every task's progress has
			// reached its itemCount. An Active quest with no tasks therefore counts as ready.
			get {
				if(state != QuestState.Active) {
					return false;
				}

				foreach(var taskInfo in tasks) {
					if(taskInfo.progress < taskInfo.itemCount) {
						return false;
					}
				}

				return true;
			}
		}

		public void OnSetActive() {
			QuestConnections.SetActive(this);
		}

		public void OnSetDone() {
			QuestConnections.SetDone(this);
		}

		public DatabaseEntry Owner {
			// A null owner stores -1, which MakeComplexID encodes as owner bits of zero.
			set { OwnerID = value != null ? value.id : -1; }
		}
		///<summary>Generated or premade</summary>
		public virtual QuestComplexity complex {
			get { return _complex; }
			set { _complex = value; }
		}

		public override string ToString() {
			var sb = new StringBuilder();
			sb.AppendLine("Quest of type " + type + " from " + questGiver);
			sb.AppendLine("Tasks: ");
			foreach(var taskInfo in tasks) {
				sb.AppendLine(taskInfo.ToString());
			}
			sb.AppendLine("Reward: ");
			foreach(var taskInfo in rewards) {
				sb.AppendLine(taskInfo.ToString());
			}

			return sb.ToString();
		}

		/// <inheritdoc cref="ISerializable{T}.Deserialize"/>
		public virtual void Deserialize(JsonObject data) {
			// The loaded object becomes the serialization cache, so Serialize returns it as-is
			// until something sets changed. _time is assigned directly for the same reason, to
			// avoid marking the cache stale.
			serialized       = data;
			ID               = data.Get("id", (short)-1);
			OwnerID          = data.Get("ow", -1);
			questGiver       = data.Get("g", (byte)0);
			type             = data.Get("t", (QuestType)0);
			_time            = data.Get("tm", -1L);
			var serTasks = data.Get("task", (JsonArray) null);
			if(serTasks != null) {
				// A present task array replaces the whole list; when the key is absent, the
				// existing tasks are kept.
				tasks = new List<QuestTask>(serTasks.Count);
				for(int i = 0; i < serTasks.Count; i++) {
					var task = serTasks[i] as JsonObject;
					// Progress goes through the property setter, so it is kept only for task types
					// whose progress is saved.
					tasks.Add(new QuestTask {
						type      = task.Get("t", (QuestTaskType)0),
						itemID    = task.Get("i", 0),
						itemCount = task.Get("c", 0),
						progress  = task.Get("p", 0)
					});
				}
			}

			var serRewards = data.Get("rew", (JsonArray) null);
			if(serRewards != null) {
				rewards = new List<QuestReward>(serRewards.Count);
				for(int i = 0; i < serRewards.Count; i++) {
					var reward = serRewards[i] as JsonObject;
					rewards.Add(new QuestReward {
						type       = reward.Get("t", (QuestRewardType)0),
						itemID     = reward.Get("i", 0),
						itemCount  = reward.Get("c", 0),
						visibility = reward.Get("v", (QuestRewardVisibility)0)
					});
				}
			}

			// When "st" is missing, the quest loads as Complete.
			state = (QuestState)(byte)data.Get("st", (int)QuestState.Complete);
		}
		#region Serialization cache
		protected JsonObject serialized;
		protected                bool        changed;
		/// <summary>
		/// Each task becomes {t, i, c}, plus p only when its type saves progress; otherwise
		/// progress is recomputed from QuestConnections after load.
		/// </summary>
		public JsonArray SerializedTasks {
			get {
				var t = new JsonArray();
				foreach(var task in tasks) {
					var taskSer = new JsonObject();
					taskSer.Add("t", (byte)task.type);
					taskSer.Add("i", task.itemID);
					taskSer.Add("c", task.itemCount);

					if(QuestConnections.NeedSaveProgress(task.type))
						taskSer.Add("p", task.progress);

					t.Add(taskSer);
				}

				return t;
			}
		}

		public virtual JsonObject Serialize() {
			// The cached object is rebuilt only when none exists or changed is set. The time
			// setter, SetCurrent and SetComplete set the flag; assigning state, tasks or rewards
			// directly does not.
			if(serialized == null || changed) {
				changed = false;
				
				var sz = new JsonObject();

				// Default values are left out: a negative ID or OwnerID and a giver of 0 are not
				// written, and Deserialize restores those defaults when the keys are absent.
				if(ID >= 0)
					sz[ "id" ] = ID;
				if(OwnerID >= 0)
					sz[ "ow" ] = OwnerID;
				if(questGiver > 0)
					sz[ "g" ] = questGiver;
				sz[ "t" ] = (byte)type;

				// Only a time still in the future is stored; one that has passed reads back as -1,
				// meaning available instantly.
				if(time > Clocks.time)
					sz[ "tm" ] = time;

				sz.Add("task", SerializedTasks);

				if(state == QuestState.Complete)
					sz.Add("done", string.Empty);

				var jsRewards = new JsonArray();
				foreach(var reward in rewards) {
					var rewardSer = new JsonObject();
					rewardSer.Add("t", (byte)reward.type);
					rewardSer.Add("i", reward.itemID);
					rewardSer.Add("c", reward.itemCount);
					rewardSer.Add("v", (byte)reward.visibility);
					jsRewards.Add(rewardSer);
				}

				sz.Add("rew", jsRewards);

				sz.Add("st", (int)state);

				serialized = sz;
			}

			return serialized;
		}
		#endregion

		/// <summary>
		/// The copy is shallow, so the clone shares its tasks and rewards lists and its cached JSON
		/// with the original.
		/// </summary>
		public QuestInfo Clone() {
			return MemberwiseClone() as QuestInfo;
		}
	}

	/// <summary>
	/// Premade quest: its definition comes from the database, and only per-task progress, state and
	/// the deleted order's cooldown time are saved.
	/// </summary>
	[Serializable]
	public class PremadeQuest : QuestInfo {
		public bool autoSkip; 

		///<summary>Player must be at least this level to generate current quest</summary>
		public byte levelNeeded = 1;

		///<summary>Quest with next ids must be complete before this quest</summary>
		public List<int>       previousQuests   = new List<int>();
		///<summary>Quests that must be given before this quest (like story lines)</summary>
		public List<QuestData> RequiredQuests = new List<QuestData>();

		/// <summary>
		/// Always reports Premade, and the setter ignores assignments, so GenerateQuest and
		/// GetPremade setting Premade are no-ops here.
		/// </summary>
		public override QuestComplexity complex {
			get { return QuestComplexity.Premade; }
			set { }
		}

		/// <summary>
		/// Tasks, rewards and type come from the database definition; only id, owner, time,
		/// per-task progress and state are read. Time goes through the property, which sets
		/// changed, so the next Serialize builds a fresh object.
		/// </summary>
		public override void Deserialize(JsonObject data) {
			serialized    = data;
			ID            = data.Get("id", (short)-1);
			OwnerID       = data.Get("ow", (short)-1);
			time          = data.Get("tm", -1L);
			var serTasks = data.Get("task", (JsonArray) null);
			if(serTasks != null) {
				for(int i = 0; i < serTasks.Count; i++) {
					// Saved progress is matched to tasks by position. Saved entries beyond the
					// defined task count are logged and skipped.
					if(!tasks.IsInRange(i)) {
						Debug.LogError("Error loading progress of quest with ID " + ID + ": Task #" + i + " does not exists.");
						continue;
					}
					var task = serTasks[i] as JsonObject;
					tasks[i].progress = task.Get("p", 0);
				}
			}
			state = (QuestState)(byte)data.Get("st", (int)QuestState.Complete);
		}

		/// <summary>
		/// Writes only what differs per player: id, owner when set, one {p} object per task in
		/// order, future time and state.
		/// </summary>
		public override JsonObject Serialize() {
			if(serialized == null || changed) {
				var js    = new JsonObject();
				var jsArr = new JsonArray();

				js.Add("id", ID);
				if(OwnerID >= 0)
					js.Add("ow", OwnerID);

				foreach(var task in tasks) {
					var t = new JsonObject();
					t.Add("p", task.progress);
					jsArr.Add(t);
				}

				js.Add("task", jsArr);
				if(time > Clocks.time)
					js.Add("tm", time);
				js.Add("st", (int)state);
				serialized = js;
			}

			return serialized;
		}
	}

	public static class _QuestHelper {
		/// <summary>
		/// Converts each task to an Item at the same index; the loop runs backwards but the order
		/// is preserved. An empty list gives an empty array.
		/// </summary>
		public static Item[] ToItems(this IList<QuestTask> _tasks) {
			var result = new Item[_tasks.Count];

			for(int i = _tasks.Count - 1; i >= 0; i--) {
				result[i] = _tasks[i].Item;
			}

			return result;
		}
		public static Item[] ToItems(this IList<QuestReward> _tasks) {
			var result = new Item[_tasks.Count];

			for(int i = _tasks.Count - 1; i >= 0; i--) {
				result[i] = _tasks[i].Item;
			}

			return result;
		}

		/// <summary>
		/// With no player given, the current player is used. If the player holds the task items but
		/// the rewards cannot be added under _method, the storage-extension UI is shown and nothing
		/// is paid. Otherwise Payment.Pay takes the task items, and its success callback adds the
		/// rewards with NoCheck before running _onSuccess.
		/// </summary>
		public static void TryExchangeItems(this QuestInfo _quest, StatisticTag _tag, Action _onSuccess, Player _player, GameObject _target, ProcessMethod _method = ProcessMethod.Reject) {
			if(_player == null)
				_player = Player.Current;

			var taskItems   = _quest.tasks.ToItems();
			var rewardItems = _quest.rewards.ToItems();
			if(_player.Items.CanRemoveItems(taskItems, 1) && !_player.Items.CanAddItems(rewardItems, _method)) {
				UIExtendStorageInterface.Show();
				return;
			}

			Payment.Pay(taskItems, _tag, delegate {
				                             _player.Items.AddItems(rewardItems, _target, _tag, ProcessMethod.NoCheck, DisplayType.Normal);
				                             _onSuccess.Execute();
			                             }, null, _target);
		}
	}

	[Serializable]
	public class QuestRewardWeight {
		public QuestRewardType type;
		public byte   itemID;
		public byte      weight;
		public byte      Count = 1;
	}

	public abstract class QuestManagerBasic : PlayerStoredOptional {
		public static Action<QuestManagerBasic, QuestInfo> OnGlobalQuestNew;
		public static Action<QuestManagerBasic, QuestInfo> OnGlobalQuestComplete;
		public static Action<QuestManagerBasic, QuestInfo> OnGlobalQuestReject;
		public static Action<QuestManagerBasic>            OnGlobalUpdate;

		/// <summary>
		/// The protected delegates back the public events below; removal is skipped when nothing is
		/// subscribed.
		/// </summary>
		protected Action<QuestInfo> onQuestNew;

		public event Action<QuestInfo> OnQuestNew {
			add { onQuestNew += value; }
			remove {
				if(onQuestNew != null)
					onQuestNew -= value;
			}
		}

		protected Action<QuestInfo> onQuestComplete;

		public event Action<QuestInfo> OnQuestComplete {
			add { onQuestComplete += value; }
			remove {
				if(onQuestComplete != null)
					onQuestComplete -= value;
			}
		}

		protected           Action<QuestInfo> onQuestReject;

		public event Action<QuestInfo> OnQuestReject {
			add { onQuestReject += value; }
			remove {
				if(onQuestReject != null)
					onQuestReject -= value;
			}
		}

		protected Action onReady;

		public event Action OnReady {
			add { onReady += value; }
			remove {
				if(onReady != null)
					onReady -= value;
			}
		}

		protected   Action onUpdate;

		public event Action OnUpdate {
			add { onUpdate += value; }
			remove {
				if(onUpdate != null)
					onUpdate -= value;
			}
		}

		protected Action onGotReward;

		public event Action OnGotReward {
			add { onGotReward += value; }
			remove {
				if(onGotReward != null)
					onGotReward -= value;
			}
		}

		protected Action onCollect;

		public event Action OnCollect {
			add { onCollect += value; }
			remove {
				if(onCollect != null)
					onCollect -= value;
			}
		}

		public int appearLevel;

		public const string NameShort = "qu";

		public override string GetNameShort() {
			return NameShort;
		}

		public const string NameFull = "Quests";

		public override string GetNameFull() {
			return NameFull;
		}

		public static Action<QuestType> OnCompleteQuestType;
		public abstract QuestType GetQuestType();
		public PremadeQuest[] PremadeQuests = new PremadeQuest[0];

		public abstract EntityBase GetTarget(QuestInfo _quest = null);

		public List<QuestInfo> ActiveQuests = new List<QuestInfo>();
		/// <summary>
		/// ComplexIDs of finished premades; checkAvaliable and IsComplete look ids up here.
		/// </summary>
		protected List<int>    completePremades = new List<int>();

		public virtual bool isReady {
			get { return Player.level >= appearLevel; }
		}
		public virtual bool hideQuests {
			get { return Player.level < appearLevel; }
		}

		public void ResetCompletionFlag(int _id) {
			completePremades.Remove(_id);
		}

		/// <summary>
		/// Only the completion list is restored here. BeforeDeserialize empties both lists first,
		/// so entries are not doubled on reload.
		/// </summary>
		public override void Deserialize(JsonObject _data) {
			var serPrems = _data.Get("cmp", (JsonArray) null);
			if(serPrems != null) {
				foreach(var prem in serPrems) {
					completePremades.Add(prem.Cast(0));
				}
			}
		}

		public void changeMade() {
		}

		public override JsonObject Serialize() {
			var jsProg = new JsonObject();
			var arr    = new JsonArray();
			// Only finished premade ids are saved; active quests are not part of this object.
			foreach(int t in completePremades) {
				arr.Add(t);
			}
			jsProg.Add("cmp", arr);
			return jsProg;
		}

		public override void BeforeDeserialize() {
			ActiveQuests.Clear();
			completePremades.Clear();
		}

		/// <summary>
		/// Chains each instance delegate to its static global counterpart and then to onUpdate,
		/// which in turn fires OnGlobalUpdate. Completing a quest also raises OnCompleteQuestType
		/// with the quest's type.
		/// </summary>
		protected virtual void Awake() {
			this.onQuestNew += (QuestInfo _info) => {
				               OnGlobalQuestNew.Execute(this, _info);
				               onUpdate.Execute();
			               };
			this.onQuestComplete += (QuestInfo _info) => {
				                    OnGlobalQuestComplete.Execute(this, _info);
				                    OnCompleteQuestType.Execute(_info.type);
				                    onUpdate.Execute();
			                    };
			this.onQuestReject += (QuestInfo _info) => {
				                  OnGlobalQuestReject.Execute(this, _info);
				                  onUpdate.Execute();
			                  };

			this.onUpdate += () => OnGlobalUpdate.Execute(this);
		}
		protected virtual void OnDestroy() {
		
		}

		public PremadeQuest getQuestByID(int id) {
			foreach(var t in PremadeQuests) {
				if(t.ID == id) {
					return t;
				}
			}

			return null;
		}

		public int getQuestPos(int id) {
			for(int i = 0; i < PremadeQuests.Length; i++) {
				if(PremadeQuests[i].ID == id) {
					return i;
				}
			}

			return -1;
		}

		public bool IsComplete(PremadeQuest _premadeQuest) {
			return completePremades.Contains(_premadeQuest.ComplexID);
		}

		/// <summary>
		/// With sendEvent false, the premade is recorded and the quest removed from the active
		/// list, but its state, QuestConnections and listeners are left untouched.
		/// </summary>
		public bool complete(QuestInfo quest, bool sendEvent) {
			if(sendEvent) return complete(quest);

			if(quest is PremadeQuest) completePremades.Add((quest as PremadeQuest).ComplexID);
			ActiveQuests.Remove(quest);
			return true;
		}

		public virtual bool complete(QuestInfo quest) {
			if(quest is PremadeQuest) completePremades.Add((quest as PremadeQuest).ComplexID);
			ActiveQuests.Remove(quest);
			// The quest is removed from the active list before onQuestComplete fires, so listeners
			// no longer find it in ActiveQuests.
			quest.SetComplete();
			QuestConnections.SetDone(quest);
			onQuestComplete.Execute(quest);
			return true;
		}

		public virtual bool tryReject(QuestInfo quest) {
			// Only a ready quest can be rejected this way. A rejected premade is still recorded as
			// finished, so checkAvaliable will not offer it again.
			if(!quest.ready)
				return false;

			if(quest is PremadeQuest) completePremades.Add((quest as PremadeQuest).ComplexID);
			forceReject(quest);
			return true;
		}

		public virtual void forceReject(QuestInfo quest) {
			// The reject listeners run before the quest is removed, so they still see it in
			// ActiveQuests.
			onQuestReject.Execute(quest);
			QuestConnections.SetDone(quest);
			ActiveQuests.Remove(quest);
		}

		/// <summary>
		/// A positive owner part is looked up in TaskDatabase by the quest part of the id.
		/// Otherwise, or when that entry is missing, the manager's own premades are searched by
		/// comparing ID with the whole value, which equals the bare id when the owner is -1.
		/// </summary>
		public PremadeQuest getPremadeById(int _complexID) {
			var owner = QuestInfo.GetOwnerID(_complexID);
			if(owner >= 0) {
				TaskData td = TaskDatabase.instance[owner];
				if(td != null) {
					int qid = QuestInfo.GetQuestID(_complexID);
					return td.PremadeQuests.Find(t => t.ID == qid);
				}
			}

			foreach(var t in PremadeQuests) {
				if(t.ID == _complexID) {
					return t;
				}
			}
			return null;
		}

		public bool checkAvaliable(PremadeQuest quest) {
			// A premade is refused if it is auto-skipped, above the player's level, already
			// finished or already active.
			if(quest.autoSkip || Mimenia.SDK.Player.Current.level < quest.levelNeeded || completePremades.Contains(quest.ComplexID) || ActiveQuests.Contains(quest))
				return false;

			foreach(var t in quest.previousQuests) {
				// Prerequisite ids are combined with this quest's own OwnerID, so they must come
				// from the same database entry.
				if(!completePremades.Contains(QuestInfo.MakeComplexID(t, quest.OwnerID))) {
					return false;
				}
			}
			foreach(var qd in quest.RequiredQuests) {
				if(!Mimenia.SDK.Player.Current.Quests.IsPlayingOrComplete(qd)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the first available premade in list order and marks it active. The listeners run
		/// once it is in ActiveQuests.
		/// </summary>
		public QuestInfo GetPremade(IList<PremadeQuest> _quests) {
			foreach(var t in _quests) {
				if(!checkAvaliable(t))
					continue;

				t.state   = QuestState.Active;
				t.complex = QuestComplexity.Premade;

				ActiveQuests.AddOnce(t);
				onQuestNew.Execute(t);

				return t;
			}
			return null;
		}

		public virtual QuestInfo GetPremade(TaskData genData) {
			// The generator's own premades are tried first unless skipPremades is set; the
			// manager's premades are the fallback, also when genData is null.
			if(genData != null && !genData.skipPremades) {
				var quest = GetPremade(genData.PremadeQuests);
				if(quest != null)
					return quest;
			}
			return GetPremade(PremadeQuests);
		}

		public bool GotPremade(IList<PremadeQuest> _quests) {
			foreach(var t in _quests) {
				if(checkAvaliable(t))
					return true;
			}
			return false;
		}

		public bool GotPremade(TaskData _genData, bool _generatorOnly = false) {
			// && binds tighter than ||, so this reads (not skipped and generator has one) or (not
			// generator-only and the manager has one). _genData must not be null.
			return !_genData.skipPremades && GotPremade(_genData.PremadeQuests) || !_generatorOnly && GotPremade(PremadeQuests);
		}

		public virtual QuestInfo GenerateQuest(TaskData _genData, int _index = -1) {
			// A premade returned here is already active and announced; generation from _genData
			// runs only when no premade is available.
			var quest = GetPremade(_genData);

			if(quest != null) {
				quest.complex = QuestComplexity.Premade;
			} else {
				if(_genData == null) {
					UnityEngine.Debug.LogError("TaskData is null! Can't genereate a quest.");
					return null;
				}

				quest = _genData.Generate();
			}

			// A quest with no tasks is dropped before it is added or announced. A premade is
			// already active and announced by this point, so it is not added again.
			if(quest.tasks.Count == 0) return null; // no data to show
			if(quest.complex != QuestComplexity.Premade) AddQuest(quest, _index);

			return quest;
		}

		public virtual void AddQuest(QuestInfo _info, int _index = -1) {
			// A quest in state None becomes Active. The quest is not added twice, but onQuestNew
			// fires on every call. A non-negative _index must not exceed the list count.
			if(_info.state == QuestState.None) _info.state = QuestState.Active;
			if(!ActiveQuests.Contains(_info)) {
				if(_index >= 0) {
					ActiveQuests.Insert(_index, _info);
				} else {
					ActiveQuests.Add(_info);
				}
			}
			onQuestNew.Execute(_info);
		}

		public QuestInfo FindQuest(ItemData _item) {
			// Returns the first active quest, in list order, that has any task for the item,
			// whatever the task type.
			foreach(var quest in ActiveQuests) {
				foreach(var questTask in quest.tasks) {
					if(questTask.itemID == _item.id)
						return quest;
				}
			}
			return null;
		}

		/// <summary>
		/// Unlike getPremadeById, there is no fallback to the manager's own premades, so an owner
		/// part of -1 always yields null.
		/// </summary>
		public PremadeQuest GetPremadeById(int _complexID) {
			var dbEntryId = QuestInfo.GetOwnerID(_complexID);
			if(dbEntryId >= 0) {
				var owner = TaskDatabase.instance[dbEntryId];
				if(owner != null) {
					int qid = QuestInfo.GetQuestID(_complexID);
					return owner.PremadeQuests.Find(t => t.ID == qid);
				}
			}
			return null;
		}

		public virtual QuestInfo LoadQuest(JsonObject _questData) {

			// A non-negative id marks a premade. The shared definition is fetched and its
			// progress, state and time are overwritten from the save; any other quest is rebuilt
			// in full from the JSON.
			var qid = _questData.Get("id", -1);
			QuestInfo quest;
			if(qid >= 0) {
				quest = getPremadeById(QuestInfo.MakeComplexID(qid, _questData.Get("ow", -1)));
				if(quest == null) {
					Debug.LogError("Premade quest not found");
					return null;
				}
			} else {
				quest = new QuestInfo();
			}

			quest.Deserialize(_questData);

			return quest;
		}
	}
}
