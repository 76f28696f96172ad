using System;
using Mimenia.SDK;

// The generated part of a quest objective (how many, of what), saved with the quest.
[Serializable]
public class Objective
{
	public virtual JsonObject Serialize()
	{
		return new JsonObject();
	}

	public virtual void Deserialize(JsonObject _data)
	{
	}

	// Called once when a quest starts fresh, not when it is loaded.
	public virtual void OnGenerate()
	{
	}
}
