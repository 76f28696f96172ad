using Mimenia.SDK;

// A quest objective whose generated numbers live in an Objective of type T.
public abstract class QuestLogic<T> : QuestLogic where T : Objective, new()
{
	public T Obj = new T();

	protected override void OnGenerate()
	{
		if (Obj != null)
			Obj.OnGenerate();
	}

	// The prefab's numbers are made before the quest starts, so that ShouldAbandon can judge them.
	public override void InitObjectives(bool _forced = false)
	{
		if (_forced)
			OnGenerate();
	}

	public override JsonObject Serialize()
	{
		JsonObject json = base.Serialize();
		if (Obj != null)
			json["obj"] = Obj.Serialize();
		return json;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		if (Obj == null)
			Obj = new T();
		Obj.Deserialize(JSONHelper.Get<JsonObject>(_data, "obj"));
	}
}
