using System;
using System.Collections.Generic;

namespace Mimenia.SDK
{
	// A part of the player: the reward for visiting a friend's city, once a day per friend.
	public class FriendReward : PlayerStoredOptional
	{
		public const string NameShort = "fr";
		public const string NameFull = "FriendRewards";

		// The day each friend's reward was last collected.
		private readonly Dictionary<string, DateTime> collected = new Dictionary<string, DateTime>();

		public bool CanCollectReward(string _friendId)
		{
			DateTime day;
			return _friendId != null && (!collected.TryGetValue(_friendId, out day) || day < DateTime.Today);
		}

		public bool CollectReward(string _friendId)
		{
			if (!CanCollectReward(_friendId))
				return false;
			collected[_friendId] = DateTime.Today;
			return true;
		}

		public override JsonObject Serialize()
		{
			if (collected.Count == 0)
				return null;
			var result = new JsonObject();
			foreach (var pair in collected)
				result[pair.Key] = pair.Value.ToBinary();
			return result;
		}

		public override void BeforeDeserialize()
		{
			collected.Clear();
		}

		public override void Deserialize(JsonObject _data)
		{
			if (_data == null)
				return;
			foreach (var pair in _data)
				collected[pair.Key] = DateTime.FromBinary(JSONHelper.Get(_data, pair.Key, 0L));
		}
	}
}
