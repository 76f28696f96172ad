/*
 * Counts completed quests of one configured QuestType until Count is reached, listening to the
 * per-type completion event between OnQuestBegin and OnEnd. The counter is saved under "p" and
 * checked on start, so a reload with enough progress completes at once. Show picks the quest
 * manager component that matches the type and points at its target.
 */
using Mimenia.SDK;
using Mimenia.SDK.Quests;
using UnityEngine;

/// <summary>
/// Counts finished quests of one QuestType by the type's completion event, which every completion
/// raises (a quest manager's global event comes with it and is not counted again).
/// </summary>
public class QuestLogicQuestsComplete : QuestLogic
{
	public const string Name = "Quests/CompleteQuests";

	public const string Description = "Завершить определенное количество квестов указанного вида";

	[SerializeField]
	private QuestType Type = QuestType.Citizen;

	public int Count = 5;

	protected int progress;

	protected override string Autoname()
	{
		return "CompleteQuests: " + Type + " x " + Count;
	}

	protected override void OnQuestBegin()
	{
		base.OnQuestBegin();
		QuestManagerBasic.OnCompleteQuestType += CompleteCheckByType;
	}

	protected override void OnStart()
	{
		if (progress >= Count)
		{
			Complete();
		}
	}

	protected override void OnEnd()
	{
		QuestManagerBasic.OnCompleteQuestType -= CompleteCheckByType;
	}

	private void CompleteCheckByType(QuestType type)
	{
		// Other types are ignored, and each matching event adds exactly one.
		if (type != Type)
		{
			return;
		}
		progress++;
		if (progress >= Count)
		{
			// Progress is still reported after Complete.
			Complete();
		}
		onProgressUpdate.Execute();
	}

	private void CompleteCheck(QuestManagerBasic _questManagerBasic, QuestInfo _questInfo)
	{
		if (_questInfo == null || _questInfo.type != Type)
		{
			return;
		}
		progress++;
		if (progress >= Count)
		{
			Complete();
		}
		onProgressUpdate.Execute();
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, Language.Get("QuestCompleteQuests") + ": " + Type.ToString().CapitalLocalize() + " x " + Count, Language.Get("QuestCompleteQuests_hint"), Icons.citizen.GetSprite(), progress, Count);
	}

	public override void Show()
	{
		QuestManagerBasic questManagerBasic = null;
		// Types without a case here leave the manager null, so Show does nothing.
		switch (Type)
		{
		case QuestType.Board:
			questManagerBasic = Player.Current.GetComponent<QuestManagerBoard>();
			break;
		case QuestType.Boat:
			questManagerBasic = Player.Current.GetComponent<QuestManagerBoat>();
			break;
		case QuestType.Citizen:
			questManagerBasic = Player.Current.GetComponent<QuestManagerCitizen>();
			break;
		case QuestType.Camelcade:
			questManagerBasic = Player.Current.GetComponent<QuestManagerCamelcade>();
			break;
		}
		if (questManagerBasic != null)
		{
			ShowObject(questManagerBasic.GetTarget(null), false);
		}
	}

	public override JsonObject Serialize()
	{
		JsonObject jsonObject = base.Serialize();
		// Deserialize reads the same key back, with 0 when it is missing.
		jsonObject["p"] = progress;
		return jsonObject;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		progress = JSONHelper.Get(_data, "p", 0);
	}
}
