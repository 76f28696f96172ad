/*
 * Quest objective to finish Count quests issued by one TaskData, counting each global quest
 * completion whose owner ID matches it. With IgnoreTimeouts, whenever a citizen of that generator
 * is sold and the count is unmet, GiveQuest is called on that citizen. Progress is saved, so a
 * reloaded quest resumes, or completes at once if the count was reached.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Quests;

public class QuestLogicCompleteTasks : QuestLogic
{
	public const string Name = "Quests/CompleteTasks";

	public TaskData Target;

	public int Count = 1;

	public bool IgnoreTimeouts;

	private int Progress;

	protected override void OnQuestBegin()
	{
		// If the count is already met on begin, the quest completes without subscribing, so
		// OnEnd's removals have nothing to undo.
		if (Progress >= Count)
		{
			Complete();
			return;
		}
		QuestManagerBasic.OnGlobalQuestComplete += CheckComplete;
		if (IgnoreTimeouts)
		{
			EntityCitizen.OnGlobalSold += Refresh;
		}
	}

	protected override void OnEnd()
	{
		QuestManagerBasic.OnGlobalQuestComplete -= CheckComplete;
		if (IgnoreTimeouts)
		{
			EntityCitizen.OnGlobalSold -= Refresh;
		}
	}

	private void Refresh(EntityCitizen _entityCitizen, QuestInfo _questInfo)
	{
		if (_entityCitizen.MainGenerator == Target && Progress < Count)
		{
			// This happens only while the objective is unfinished.
			_entityCitizen.GiveQuest(null, false);
		}
	}

	private void CheckComplete(QuestManagerBasic _questManagerBasic, QuestInfo _questInfo)
	{
		if (_questInfo.OwnerID != Target.id)
		{
			return;
		}
		// Progress is reported before Complete runs.
		Progress++;
		onProgressUpdate.Execute();
		if (Progress >= Count)
		{
			Complete();
		}
	}

	protected override void OnStart()
	{
		if (Progress >= Count)
		{
			Complete();
		}
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, Language.Get("QuestCompleteTasks", Target.name.CapitalLocalize()), Target.icon, Progress, Count);
	}

	public override void Show()
	{
		List<EntityCitizen> entities = Player.Active.Entities.GetEntities<EntityCitizen>();
		// Sorts citizens holding a quest to the front, so a citizen with a quest is chosen when
		// any of the matching ones has one.
		entities.Sort((EntityCitizen l, EntityCitizen r) => (r.Quest != null).CompareTo(l.Quest != null));
		foreach (EntityCitizen item in entities)
		{
			if (item.MainGenerator == Target)
			{
				ShowObject(item);
				break;
			}
		}
	}

	public override JsonObject Serialize()
	{
		JsonObject jsonObject = base.Serialize();
		jsonObject["p"] = Progress;
		return jsonObject;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		Progress = JSONHelper.Get(_data, "p", 0);
	}
}
