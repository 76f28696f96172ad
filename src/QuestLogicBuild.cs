/*
 * Tracks a build objective: the player's entities matching either one EntityData or one
 * EntityCategory are counted against a target Count. OnQuestBegin turns a negative Count into an
 * absolute target and hooks the global builder events. Each confirm or built event is filtered to
 * matching entities and triggers a recount through GetProgress, and a confirm can also
 * fast-forward construction. OnOwnerEnd removes the same three handlers. Show sends the player to
 * the shop or to the nearest matching construction site, and only Count is saved.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;
using UnityEngine;

public class QuestLogicBuild : QuestLogic
{
	public enum Kind
	{
		ByKind,
		ByCategory
	}

	public const string Name = "Quests/Build";

	public const string Description = "Построить указанное количество зданий.";

	[Tooltip("Требуемое количество сущностей. Если ввести отрицательное число, то заданием будет построить ЕЩЁ указанное число сущностей. Т.е. -1 - это построить 1 новое здание.")]
	public int Count = 1;

	[Tooltip("Тип выбора")]
	public Kind SelectionType;

	public EntityData Data;

	public EntityCategory Category;

	[Tooltip("Автоматически ускорять при постройке")]
	public bool AutomaticSpeedUp;

	[Tooltip("Вкючать ли незавершенные строения в расчет")]
	public bool IncludeIncomplete;

	protected override string Autoname()
	{
		return "Build: " + GetObjectiveName();
	}

	protected override void OnQuestBegin()
	{
		base.OnQuestBegin();
		// A negative Count means "this many more than now": with 3 matching entities and Count -1,
		// the target becomes 3 - (-1) = 4.
		if (Count < 0)
		{
			Count = GetProgress() - Count;
		}
		// The delegate signature picks the CheckComplete overload: the EntityBuilder one here and
		// the EntityBase one for OnGlobalBuilt. Handlers run in subscription order, so on a
		// confirm the completion check runs before TrySpeedUp.
		EntityBuilder.OnGlobalConfirm += CheckComplete;
		EntityBuilder.OnGlobalConfirm += TrySpeedUp;
		EntityBuilder.OnGlobalBuilt += CheckComplete;
	}

	private void TrySpeedUp(EntityBuilder _entityBuilder, bool _confirmed)
	{
		EntityData entity = _entityBuilder.Entity;
		// Same selection filter as CheckComplete(EntityData); events for other entities are
		// ignored.
		if (SelectionType == Kind.ByCategory)
		{
			if (entity.Category != Category)
			{
				return;
			}
		}
		else if (SelectionType == Kind.ByKind && entity != Data)
		{
			return;
		}
		if (AutomaticSpeedUp)
		{
			// Runs the builder's current queued job at once, when it has one.
			ComponentJobQueueData data = _entityBuilder.GetData<ComponentJobQueueData>();
			if (data.GotJob())
			{
				data.DoCurrentJob();
			}
		}
	}

	protected override void OnStart()
	{
		// Covers a target that is already met at start, for which no build event would arrive.
		if (GetProgress() >= Count)
		{
			Complete();
		}
	}

	protected override void OnOwnerEnd()
	{
		EntityBuilder.OnGlobalConfirm -= CheckComplete;
		EntityBuilder.OnGlobalBuilt -= CheckComplete;
		EntityBuilder.OnGlobalConfirm -= TrySpeedUp;
	}

	private void CheckComplete(EntityBase _entityBase, bool _built)
	{
		CheckComplete(_entityBase.EntityData);
	}

	private void CheckComplete(EntityBuilder _entityBuilder, bool _confirmed)
	{
		CheckComplete(_entityBuilder.Entity);
	}

	private void CheckComplete(EntityData _data)
	{
		if (SelectionType == Kind.ByCategory)
		{
			if (_data.Category != Category)
			{
				return;
			}
		}
		else if (SelectionType == Kind.ByKind && _data != Data)
		{
			return;
		}
		// Progress is recounted rather than incremented, so the event only decides when to check.
		// Progress is still reported after Complete.
		if (GetProgress() >= Count)
		{
			Complete();
		}
		onProgressUpdate.Execute();
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, Language.Get("QuestBuild") + ": " + GetObjectiveName().CapitalLocalize() + " x " + Count, Language.Get(GetObjectiveName() + "_info"), (SelectionType == Kind.ByKind) ? ((Data != null) ? Data.icon : null) : EntityDatabase.instance.GetSettings(Category).Icon, GetProgress(), Count);
	}

	public override void Show()
	{
		switch (SelectionType)
		{
		case Kind.ByKind:
		{
			List<EntityBuilder> builders = Player.Current.Entities.GetEntities<EntityBuilder>(Data);
			// Too few existing plus under-construction entities means the shop is opened to buy
			// more; otherwise the camera goes to the nearest builder. With IncludeIncomplete the
			// progress already counts the builders.
			if (GetProgress() + (IncludeIncomplete ? 0 : builders.Count) < Count)
			{
				ShopWindow.Show(Data);
			}
			else
			{
				ShowObject(GameCamera.instance.FindNearest(builders));
			}
			break;
		}
		case Kind.ByCategory:
		{
			// Same rule as the ByKind branch, with builders and the shop looked up by category.
			List<EntityBuilder> builders = Player.Current.Entities.GetEntities<EntityBuilder>(Category);
			if (GetProgress() + (IncludeIncomplete ? 0 : builders.Count) < Count)
			{
				ShopWindow.Show(Category);
			}
			else
			{
				ShowObject(GameCamera.instance.FindNearest(builders));
			}
			break;
		}
		}
	}

	public virtual int GetProgress()
	{
		List<EntityBase> list = ((SelectionType != Kind.ByKind) ? Player.Current.Entities.GetEntities(Category) : Player.Current.Entities.GetEntities(Data));
		if (!IncludeIncomplete)
		{
			// Drops entries that are still EntityBuilder instances, the unfinished sites: 2
			// finished houses and 1 site count as 2, or as 3 with IncludeIncomplete.
			list.RemoveAll((EntityBase t) => t is EntityBuilder);
		}
		return list.Count;
	}

	private string GetObjectiveName()
	{
		// Feeds Autoname and the "_info" localization key; a ByKind quest without Data yields the
		// text "null".
		return (SelectionType != Kind.ByCategory) ? ((Data != null) ? Data.name : "null") : Category.ToString();
	}

	public override JsonObject Serialize()
	{
		JsonObject jsonObject = base.Serialize();
		// This is written after OnQuestBegin has resolved a negative Count, so a reload keeps the
		// absolute target.
		jsonObject["c"] = Count;
		return jsonObject;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		JSONHelper.Get(_data, "c", ref Count);
	}
}
