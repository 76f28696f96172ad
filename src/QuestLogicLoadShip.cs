/*
 * Objective that completes once the player's boat quest manager reports a full load. The flag is
 * saved, so a reloaded quest completes at once. A player without that manager completes
 * immediately, and OnEnd detaches only when a manager was found.
 */
using Mimenia.SDK;
using Mimenia.SDK.Quests;

public class QuestLogicLoadShip : QuestLogic
{
	public const string Name = "Quests/LoadShip";

	public const string Description = "Полностью загрузить корабль и отправить его";

	private bool done;

	private QuestManagerBoat mng;

	protected override void OnStart()
	{
		// Looked up on each start and kept for the unsubscribe in OnEnd.
		mng = Player.Current.GetComponent<QuestManagerBoat>();
		if (done)
		{
			Complete();
		}
		else
		{
			if (mng == null)
			{
				Complete();
				return;
			}
			mng.onFullLoad += OnFullLoad;
		}
	}

	private void OnFullLoad()
	{
		// Set before Complete, so Serialize records the finished load from then on.
		done = true;
		Complete();
	}

	protected override void OnEnd()
	{
		if (mng != null)
		{
			mng.onFullLoad -= OnFullLoad;
		}
	}

	public override JsonObject Serialize()
	{
		JsonObject jsonObject = base.Serialize();
		jsonObject["d"] = done;
		return jsonObject;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		done = JSONHelper.Get(_data, "d", false);
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, Language.Get("QuestLoadShip"), Language.Get("QuestLoadShip_hint"), done);
	}

	public override void Show()
	{
		ShowObject(Player.Current.Entities.GetEntity("Desk_ship"), false);
	}
}
