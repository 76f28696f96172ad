/*
 * Quest objective about one item, with four modes. Collect and Spend add item changes into a saved
 * progress counter, while Store and Bring read the current stock. The item-updated event drives
 * progress, and for Bring the owning quest's claim takes the items away afterwards. Show guides
 * the player to a source of the item, or for Spend to a quest that consumes it.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using UnityEngine;

public class QuestLogicCollect : QuestLogic
{
	public enum Kind
	{
		[Tooltip("Суммарно получить указанное количество предметов. Не обязательно иметь их на складе.")]
		Collect,
		[Tooltip("Иметь на складе указанное количество предметов.")]
		Store,
		[Tooltip("Набрать указанное количество предметов и отдать их квестодателю.")]
		Bring,
		[Tooltip("Потратить указанное количество предметов")]
		Spend
	}

	public const string Name = "Quests/Collect";

	public const string Description = "Собрать указанное количество предметов. Разные варианты логики.";

	[Tooltip("Collect - Суммарно получить указанное количество предметов. Не обязательно иметь их на складе.\nStore - Иметь на складе указанное количество предметов.\nBring - Набрать указанное количество предметов и отдать их квестодателю.Spend - Потратить указанное количество предметов")]
	public Kind QuestKind;

	[Tooltip("Требуемые предметы")]
	public Item Item;

	private int progress;

	private EntityData[] producer;

	protected override string Autoname()
	{
		return "Collect: " + ((Item != null && Item.Data != null) ? Item.Data.name : "null");
	}

	protected override void OnQuestBegin()
	{
		base.OnQuestBegin();
		// Spend collects every entity that uses the item; the other modes take the single entity
		// that produces it.
		producer = ((QuestKind != Kind.Spend) ? new EntityData[1] { EntityDatabase.instance.GetProducer(Item.id) } : EntityDatabase.instance.GetUsers(Item.id).ToArray());
		if (QuestKind == Kind.Bring)
		{
			CBQuestManager.OnQuestClaimed += OnClaim;
		}
		Player.Current.Items.ItemsUpdatedEvent += ItemCheck;
	}

	protected override void OnStart()
	{
		if (IsCompleted())
		{
			Complete();
		}
	}

	protected override void OnQuestEnd()
	{
		CBQuestManager.OnQuestClaimed -= OnClaim;
		Player.Current.Items.ItemsUpdatedEvent -= ItemCheck;
	}

	private void OnClaim(QuestData _questData, List<Item> _items)
	{
		// Only a claim of the quest that owns this logic, found through Root, removes the items.
		QuestActions questActions = Root as QuestActions;
		if (questActions != null && _questData == questActions.OwnerQuest)
		{
			Player.Current.Items.RemoveItem(Item.id, (int)Item.Count, null, StatisticTag.Quest);
			// Unsubscribing here means the items are taken once, even if more claims arrive before
			// OnQuestEnd.
			CBQuestManager.OnQuestClaimed -= OnClaim;
		}
	}

	private bool IsCompleted()
	{
		return GetProgress() >= (int)Item.Count;
	}

	private void ItemCheck(int _pId, int _pCount, StatisticTag pStatisticTag)
	{
		// Changes to other items and zero changes are skipped.
		if (_pId != Item.id || _pCount == 0)
		{
			return;
		}
		if (QuestKind == Kind.Spend)
		{
			// For Spend the sign is flipped so that spending counts up: a change of -3 becomes 3
			// and adds 3 to progress, while gains turn negative and are dropped below.
			_pCount = -_pCount;
		}
		if (_pCount > 0)
		{
			// Store and Bring also add here, but their GetProgress reads the stock instead, so
			// this counter only matters for Collect and Spend.
			progress += _pCount;
		}
		if (IsCompleted())
		{
			Complete();
		}
		onProgressUpdate.Execute();
	}

	private int GetProgress()
	{
		switch (QuestKind)
		{
		case Kind.Collect:
		case Kind.Spend:
			return progress;
		default:
			// Store and Bring use the count held now, so losing items lowers progress.
			return Player.Current.Items.ItemCount(Item.id);
		}
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, Language.Get("Quest" + QuestKind) + ": " + Item.name.CapitalLocalize() + " x " + Item.Count, GetItemHint(Item.Data), Item.Data.icon, GetProgress(), (int)Item.Count);
	}

	public override void Show()
	{
		// Producers are tried by type in a fixed order: clickers, clickable entities, Camelcade,
		// WizardStore, then NPC. The first type that yields a target wins.
		if (QuestKind != Kind.Spend)
		{
			List<Extensions.Producer> producers = Item.GetProducers();
			List<GameObject> list = new List<GameObject>();
			if (producers.Count <= 0)
			{
				return;
			}
			foreach (Extensions.Producer item in producers)
			{
				if (item.Type != Extensions.ProducerType.Clicker)
				{
					continue;
				}
				if (item.Object != null)
				{
					list.Add(item.Object);
					continue;
				}
				// For a clicker with no scene object, its prefab group is found by the clicker ids
				// that produce the item. That group's appear timer is started instead of moving
				// the camera.
				int[] producer = ClickerManager.Instance.GetProducer(Item.id);
				if (producer.Length > 0)
				{
					ClickerManager.PrefabGroup next = ClickerManager.Instance.temps.Find((ClickerManager.PrefabGroup x) => producer.Contains(x.Index));
					ClickerManager.Instance.StartCoroutine(ClickerManager.Instance.ShowAppearTimer(next));
					return;
				}
			}
			// The first clicker object found is shown, not the nearest one.
			if (list.Count > 0)
			{
				GameCamera.instance.ShowObject(list[0].transform);
				return;
			}
			foreach (Extensions.Producer item in producers)
			{
				// The list is still empty here, because each stage returns as soon as it finds
				// something.
				if (item.Entity != null && item.Entity.GetData<ComponentMapObjectData>().IsClickable && item.Type == Extensions.ProducerType.Entity)
				{
					list.Add(item.Object);
				}
			}
			if (list.Count > 0)
			{
				GameCamera.instance.ShowObject(GameCamera.instance.FindNearest(list).transform);
				return;
			}
			foreach (Extensions.Producer item in producers)
			{
				if (item.Type == Extensions.ProducerType.Camelcade)
				{
					list.Add(item.Object);
				}
			}
			if (list.Count > 0)
			{
				GameCamera.instance.ShowObject(GameCamera.instance.FindNearest(list).transform);
				return;
			}
			foreach (Extensions.Producer item in producers)
			{
				if (item.Type == Extensions.ProducerType.WizardStore)
				{
					list.Add(item.Object);
				}
			}
			if (list.Count > 0)
			{
				GameCamera.instance.ShowObject(GameCamera.instance.FindNearest(list).transform);
				return;
			}
			foreach (Extensions.Producer item in producers)
			{
				if (item.Type == Extensions.ProducerType.NPC)
				{
					list.Add(item.Object);
				}
			}
			if (list.Count > 0)
			{
				GameCamera.instance.ShowObject(GameCamera.instance.FindNearest(list).transform);
			}
		}
		else
		{
			// For Spend, each QuestManagerBasic subtype attached to the player is asked for a
			// quest that wants this item, and the first one with a target is shown.
			ScriptInfo scriptInfo = ScriptInfo.Get(typeof(QuestManagerBasic));
			foreach (Type subtype in scriptInfo.Subtypes)
			{
				QuestManagerBasic questManagerBasic = Player.Current.GetComponent(subtype) as QuestManagerBasic;
				if (questManagerBasic == null)
				{
					continue;
				}
				QuestInfo questInfo = questManagerBasic.FindQuest(Item.Data);
				if (questInfo != null)
				{
					EntityBase target = questManagerBasic.GetTarget(questInfo);
					if (target != null)
					{
						ShowObject(target, false);
						return;
					}
				}
			}
			// Fallback when no manager has such a quest: the citizen quest target.
			EntityBase citizenTarget = Player.Current.CitizenQuests.GetTarget(null);
			if (citizenTarget != null)
			{
				ShowObject(citizenTarget, false);
			}
		}
	}

	public override JsonObject Serialize()
	{
		JsonObject jsonObject = base.Serialize();
		switch (QuestKind)
		{
		// Store and Bring are recomputed from the stock, so their counter is not saved.
		case Kind.Collect:
		case Kind.Spend:
			jsonObject["p"] = progress;
			break;
		}
		return jsonObject;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		// The missing "p" key reads as 0.
		progress = JSONHelper.Get(_data, "p", 0);
	}
}
