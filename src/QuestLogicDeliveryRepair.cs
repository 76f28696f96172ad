/*
 * A quest objective that is done once the delivery station is repaired. It subscribes to the
 * repair event when the quest begins. On start it completes at once if the player's quest data
 * already records the repair. Otherwise it completes on the event, after it reports progress.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities.Data;

public class QuestLogicDeliveryRepair : QuestLogic
{
    public const string Name = "Quests/DeliverRepair";

    protected override void OnQuestBegin()
    {
        base.OnQuestBegin();
        CBQuestManager.OnDeliveryRepaired += OnRepair;
    }

    protected override void OnStart()
    {
        if (Player.Current.Quests.DeliveryRepaired)
        {
            Complete();
        }
    }

    void OnRepair()
    {
        onProgressUpdate.Execute();
        Complete();
    }

    protected override void OnEnd()
    {
        CBQuestManager.OnDeliveryRepaired -= OnRepair;
    }

    public override QuestActions.Objective GetObjectivesInfo()
    {
        // The done flag comes from the player's saved quest data, not from this object's state.
        return new QuestActions.Objective(this,"QuestDeliverRepair".Localize(),Player.Current.Quests.DeliveryRepaired);
    }
    
    public override void Show()
    {
        ShowObject(Player.Current.Entities.GetEntity("DeliveryStation"), false);
    }
    
}
