/*
 * A quest objective that counts finished car delivery quests until QuestCount is reached. The
 * count grows through the car-quest-done event, which is subscribed between OnQuestBegin and
 * OnQuestEnd. It is checked on start, so a restored save that already reached the target completes
 * at once. It is saved under the "count" key so progress survives a reload.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using UnityEngine;

public class QuestLogicDeliveryStart : QuestLogic
{
    public const string Name = "Quests/DeliveryQuests";

	public int QuestCount;

	/// <summary>
	/// Starts at zero and is only restored by Deserialize; nothing here resets it.
	/// </summary>
	private int doneQuestsCount;

	protected override void OnQuestBegin()
	{
		CBQuestManager.OnCarQuestDone += OnCarQuestDone;
	}

	protected override void OnStart()
	{
		// If QuestCount is zero or less, this completes on the first start.
		if (doneQuestsCount >= QuestCount)
		{
			Complete();
		}
	}

	protected override void OnQuestEnd()
	{
		CBQuestManager.OnCarQuestDone -= OnCarQuestDone;
	}

	private void OnCarQuestDone()
	{
		++doneQuestsCount;
        onProgressUpdate.Execute();
        // Done once QuestCount car quests are delivered, as OnStart and the objective compare.
        if (doneQuestsCount >= QuestCount)
            Complete();
	}

    public override QuestActions.Objective GetObjectivesInfo()
    {
        return new QuestActions.Objective(this,"DeliverQuest".Localize(), doneQuestsCount >= QuestCount);
    }
    
    public override void Show()
    {
        ShowObject(DeliveryStation.Instance.gameObject);
    }
    
    public override JsonObject Serialize()
    {
        JsonObject json = base.Serialize();
        json["count"] = doneQuestsCount;
        return json;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);
        JSONHelper.Get(_data, "count", ref doneQuestsCount);
    }
}
