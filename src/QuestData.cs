using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine;

/// <summary>
/// A quest of a quest list: who gives it, from which level and after which quests it opens, the
/// stages it plays (Order, a prefab copied for each run) and its reward.
/// </summary>
[Serializable]
public class QuestData : ScriptableObject
{
	public int id;
	public QuestCategory Category;
	// The quest waits in the pending queue until the player accepts it.
	public bool UsePending;
	public int Level;
	public StringLocale Title = new StringLocale(string.Empty);
	public StringLocale Description = new StringLocale(string.Empty);
	public Sprite icon;
	public GameObject GiverPrefab;
	public List<Item> Reward = new List<Item>();
	// Ids of the quests that must be complete first.
	public List<int> Required = new List<int>();

	[SerializeField]
	private QuestActionsOrder order;

	// Without an Order prefab, the stages it is built from on first use: one QuestActions each,
	// carrying its steps in order.
	public List<Stage> Stages = new List<Stage>();

	[Serializable]
	public class Stage
	{
		public bool IsCutscene;
		public bool IsWeak;
		public List<Step> Steps = new List<Step>();
	}

	// A TutorialStage or QuestLogic by its full class name, with its serialized fields as JSON.
	[Serializable]
	public class Step
	{
		public string Type;
		public string Fields;
	}

	public QuestActionsOrder Order
	{
		get
		{
			if (order == null && Stages.Count > 0)
				order = BuildOrder();
			if (order != null && order.OwnerQuest == null)
				order.OwnerQuest = this;
			return order;
		}
		set
		{
			order = value;
			if (order != null)
				order.OwnerQuest = this;
		}
	}

	private QuestActionsOrder BuildOrder()
	{
		GameObject root = DataPrefabs.Create("Quest " + id);
		QuestActionsOrder result = root.AddComponent<QuestActionsOrder>();
		result.OwnerQuest = this;
		for (int i = 0; i < Stages.Count; i++)
		{
			GameObject stage = DataPrefabs.Create("Stage " + (i + 1), root.transform);
			QuestActions actions = stage.AddComponent<QuestActions>();
			actions.IsCutscene = Stages[i].IsCutscene;
			actions.IsWeak = Stages[i].IsWeak;
			foreach (Step step in Stages[i].Steps)
				DataPrefabs.AddComponent(stage, step.Type, step.Fields);
		}
		return result;
	}

	public IEnumerable<QuestData> RequiredQuests
	{
		get
		{
			foreach (int questId in Required)
			{
				QuestData quest = QuestDatabase.Instance != null ? QuestDatabase.Instance[questId] : null;
				if (quest != null)
					yield return quest;
			}
		}
	}
}
