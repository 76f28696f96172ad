using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// One stage of a quest: a run of tutorial stages among which the QuestLogic objectives sit. All
/// of its objectives follow their progress from the moment the stage starts; the run waits at
/// each objective until it is met. A loaded stage resumes at the stage it was saved at.
/// </summary>
public class QuestActions : TutorialBase
{
	public enum AutoCollectMode
	{
		// The player claims the reward in the quest window.
		Off,
		// The quest window opens by itself once every objective is met.
		AutoOpen,
		// The reward is claimed without the window.
		AutoClaim
	}

	// What the quest window shows of one objective.
	public class Objective
	{
		public readonly QuestLogic Logic;
		public readonly string Text;
		public readonly string Hint;
		public readonly Sprite Icon;
		public readonly int Progress;
		public readonly int MaxProgress;

		public bool IsComplete { get; internal set; }

		public Objective(QuestLogic _logic, string _text, string _hint, Sprite _icon, int _progress, int _max)
		{
			Logic = _logic;
			Text = _text;
			Hint = _hint;
			Icon = _icon;
			MaxProgress = Mathf.Max(1, _max);
			Progress = Mathf.Clamp(_progress, 0, MaxProgress);
			IsComplete = _progress >= _max;
		}

		public Objective(QuestLogic _logic, string _text, Sprite _icon, int _progress, int _max)
			: this(_logic, _text, string.Empty, _icon, _progress, _max)
		{
		}

		public Objective(QuestLogic _logic, string _text, string _hint, Sprite _icon, bool _done)
			: this(_logic, _text, _hint, _icon, _done ? 1 : 0, 1)
		{
		}

		public Objective(QuestLogic _logic, string _text, string _hint, bool _done)
			: this(_logic, _text, _hint, null, _done)
		{
		}

		public Objective(QuestLogic _logic, string _text, bool _done)
			: this(_logic, _text, string.Empty, null, _done)
		{
		}

		public void Show()
		{
			if (Logic != null)
				Logic.Show();
		}

		// Gems to skip what is left: _perStep for each step still missing, or for each unit of
		// the objective's cost when that is larger.
		public int ScalePrice(int _perStep)
		{
			if (IsComplete)
				return 0;
			int steps = Mathf.Max(MaxProgress - Progress, Logic != null ? Logic.GetCost() : 0);
			return Mathf.Max(1, steps) * _perStep;
		}
	}

	private static readonly List<QuestActions> playing = new List<QuestActions>();

	// While a cutscene stage plays, no new quest starts and no vote prompt shows.
	public bool IsCutscene;

	private List<TutorialStage> allStages;
	private QuestLogic[] objectives;
	private int resumeAt;

	public static bool IsCutsceneActive()
	{
		playing.RemoveAll(q => q == null);
		return playing.Exists(q => q.IsCutscene);
	}

	public QuestActionsOrder Orders
	{
		get { return GetComponentInParent<QuestActionsOrder>(); }
	}

	public QuestData OwnerQuest
	{
		get
		{
			QuestActionsOrder order = Orders;
			return order != null ? order.OwnerQuest : null;
		}
	}

	// A stage with objectives is shown on the quest informer until its quest's reward is claimed.
	public bool IsConditionalStage
	{
		get { return AllObjectives.Length > 0 && !Orders.IsComplete; }
	}

	public QuestLogic[] AllObjectives
	{
		get
		{
			if (objectives == null)
			{
				List<QuestLogic> list = new List<QuestLogic>();
				foreach (TutorialStage stage in AllStages)
				{
					QuestLogic logic = stage as QuestLogic;
					if (logic != null)
						list.Add(logic);
				}
				objectives = list.ToArray();
			}
			return objectives;
		}
	}

	private List<TutorialStage> AllStages
	{
		get
		{
			if (allStages == null)
			{
				allStages = new List<TutorialStage>(Stages.FindAll(s => s != null));
				if (allStages.Count == 0)
				{
					allStages.AddRange(GetComponents<TutorialStage>());
					foreach (Transform child in transform)
						allStages.AddRange(child.GetComponents<TutorialStage>());
				}
			}
			return allStages;
		}
	}

	// The quest's reward with the objectives' bonuses, one entry per item.
	public List<Item> GetReward()
	{
		List<Item> result = new List<Item>();
		QuestData quest = OwnerQuest;
		if (quest != null)
			foreach (Item item in quest.Reward)
				Add(result, item);
		foreach (QuestLogic logic in AllObjectives)
		{
			Item[] bonus = logic.GetBonusReward();
			if (bonus != null)
				foreach (Item item in bonus)
					Add(result, item);
		}
		return result;
	}

	private static void Add(List<Item> _list, Item _item)
	{
		if (_item == null || (int)_item.Count <= 0)
			return;
		int i = _list.FindIndex(t => t.id == _item.id);
		if (i < 0)
			_list.Add(new Item(_item.id, (int)_item.Count));
		else
			_list[i] = new Item(_item.id, (int)_list[i].Count + (int)_item.Count);
	}

	public List<Objective> GetObjectives()
	{
		List<Objective> result = new List<Objective>();
		foreach (QuestLogic logic in AllObjectives)
		{
			Objective objective = logic.GetObjectivesInfo();
			if (objective == null)
				continue;
			if (logic.IsDone)
				objective.IsComplete = true;
			result.Add(objective);
		}
		return result;
	}

	// Complete once the run has reached its reward step, with every objective met: the steps
	// between the objectives (a condition, a dialog) have played too.
	public bool IsComplete()
	{
		if (!(CurrentStage is QuestActionPutReward))
			return false;
		foreach (Objective objective in GetObjectives())
			if (!objective.IsComplete)
				return false;
		return true;
	}

	public override void Begin()
	{
		if (IsPlaying)
			return;
		// The run is built from Stages on the first Begin; a resumed stage leaves out what was
		// already played.
		if (Stages.Count == 0)
		{
			Stages.AddRange(AllStages);
			if (resumeAt > 0)
			{
				// Target selections already played run again: their targets are not saved, and the guided steps after
				// them act on those targets.
				List<TutorialStage> played = Stages.GetRange(0, Mathf.Min(resumeAt, Stages.Count));
				Stages.RemoveRange(0, played.Count);
				Stages.InsertRange(0, played.FindAll(s => s is TutorialActionSetTarget || s is TutorialActionClearTarget));
			}
		}
		base.Begin();
	}

	protected override void OnStarted()
	{
		playing.Add(this);
		foreach (QuestLogic logic in AllObjectives)
			logic.QuestBegin(this);
	}

	protected override void OnStopped(bool _completed)
	{
		playing.Remove(this);
		foreach (QuestLogic logic in AllObjectives)
			logic.OwnerEnd();
	}

	public JsonObject Serialize()
	{
		JsonArray states = new JsonArray(AllObjectives.Length);
		foreach (QuestLogic logic in AllObjectives)
			states.Add(new JsonObject { { "c", logic.IsDone }, { "d", logic.Serialize() } });
		int current = CurrentStage != null ? AllStages.IndexOf(CurrentStage) : 0;
		return new JsonObject { { "i", Mathf.Max(0, current) }, { "o", states } };
	}

	// Before Begin only.
	public void Deserialize(JsonObject _data)
	{
		if (_data == null)
			return;
		resumeAt = JSONHelper.Get(_data, "i", 0);
		JsonArray states = JSONHelper.Get<JsonArray>(_data, "o");
		QuestLogic[] logics = AllObjectives;
		for (int i = 0; i < logics.Length; i++)
		{
			JsonObject state = states != null && i < states.Count ? states[i] as JsonObject : null;
			// Objectives of stages already played count as met.
			bool skipped = AllStages.IndexOf(logics[i]) < resumeAt;
			logics[i].Load(skipped || JSONHelper.Get(state, "c", false), JSONHelper.Get<JsonObject>(state, "d"));
		}
	}
}
