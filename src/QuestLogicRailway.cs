/*
 * Counts per-type quest completions against Count, saving the counter under "p" and completing at
 * start when a reload already meets the target. Show points at the player's EntityExportParts
 * entity.
 */
using Mimenia.SDK;
using Mimenia.SDK.Quests;

public class QuestLogicRailway : QuestLogic
{
	public const string Name = "Quests/RailwayQuests";

	public const string Description = "Выполнить определенное количество жд квестов";

	/// <summary>
	/// Private and without SerializeField, so Unity does not serialize it and it stays
	/// QuestType.Citizen unless code here changes it.
	/// </summary>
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
		QuestManagerBasic.OnCompleteQuestType += CompleteCheck;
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
		QuestManagerBasic.OnCompleteQuestType -= CompleteCheck;
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, Language.Get("QuestCompleteQuests") + ": " + Type.ToString().CapitalLocalize() + " x " + Count, Language.Get("QuestCompleteQuests_hint"), Icons.citizen.GetSprite(), progress, Count);
	}

	private void CompleteCheck(QuestType questType)
	{
		// Other types are ignored; each matching event adds one, and progress is reported even
		// after completing.
		if (questType != Type)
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

	public override void Show()
	{
		ShowObject(Player.Active.Entities.GetEntity<EntityExportParts>());
	}

	public override JsonObject Serialize()
	{
		JsonObject jsonObject = base.Serialize();
		// Read back with 0 as the default, so a missing key starts the count from zero.
		jsonObject["p"] = progress;
		return jsonObject;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		progress = JSONHelper.Get(_data, "p", 0);
	}
}
