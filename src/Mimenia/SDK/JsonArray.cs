using System.Collections.Generic;

namespace Mimenia.SDK
{
	// A JSON array of the save data; its items are the same kinds of values a JsonObject holds.
	public class JsonArray : List<object>
	{
		public JsonArray()
		{
		}

		public JsonArray(int _capacity) : base(_capacity)
		{
		}
	}
}
