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

	public QuestActionsOrder Order
	{
		get
		{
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
