/*
 * Saves and restores which areas are unlocked. Only the indices of areas unlocked beyond their
 * defaults are stored, as an array under key "o".
 */
using Mimenia.SDK;

public class AreaSavedata : PlayerStored
{
	public const string NameShort = "zn";
	public const string NameFull = "Zones";

	public override void Deserialize(JsonObject _data)
	{
		// Every area is first reset to its default unlock state, so an area missing from the save
		// ends up at its default. Apply then runs once after all the saved indices are set.
		foreach (Area area in AreaManager.instance.Areas)
		{
			area.Set(area.UnlockedByDefault, false);
		}
		JsonArray jsonArray = JSONHelper.Get<JsonArray>(_data, "o");
		if (jsonArray != null)
		{
			for (int i = jsonArray.Count - 1; i >= 0; i--)
			{
				int index = jsonArray[i].Cast(0);
				AreaManager.instance[index].Set(true, false);
			}
		}
		AreaManager.instance.Apply();
	}

	public override JsonObject Serialize()
	{
		JsonArray jsonArray = new JsonArray();
		foreach (Area area in AreaManager.instance.Areas)
		{
			if (area.Unlocked && !area.UnlockedByDefault)
			{
				jsonArray.Add(area.Index);
			}
		}
		// When no extra areas are unlocked, the method writes no object at all.
		if (jsonArray.Count == 0)
		{
			return null;
		}
		JsonObject jsonObject = new JsonObject();
		jsonObject["o"] = jsonArray;
		return jsonObject;
	}
}
