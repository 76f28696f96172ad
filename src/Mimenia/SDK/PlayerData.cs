using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK
{
	// Extra save data of objects that are not parts of the player: each key is saved with the player through
	// its own pair of callbacks. A key with no data reads as null (the default of T). Data of keys nobody
	// subscribes to this session is kept as it was.
	public static class PlayerData
	{
		private class Subscription
		{
			public Func<Player, object> Serialize;
			public Action<Player, object> Deserialize;
		}

		private static readonly Dictionary<string, Subscription> subscriptions = new Dictionary<string, Subscription>();

		public static void SerializationSubscribe<T>(string _key, Func<Player, T> _onSerialize, Action<Player, T> _onDeserialize)
		{
			subscriptions[_key] = new Subscription
			{
				Serialize = _player => _onSerialize(_player),
				Deserialize = (_player, _value) => _onDeserialize(_player, Convert<T>(_value))
			};
			// A subscriber that comes after the load gets its data at once.
			var player = Player.Current;
			if (player != null && player.Loaded)
				_onDeserialize(player, Convert<T>(player.GetSubscribedData(_key)));
		}

		public static void SerializationUnsubscribe(string _key)
		{
			subscriptions.Remove(_key);
		}

		internal static JsonObject Serialize(Player _player, JsonObject _previous)
		{
			var result = new JsonObject();
			if (_previous != null)
				foreach (var pair in _previous)
					result[pair.Key] = pair.Value;
			foreach (var pair in new List<KeyValuePair<string, Subscription>>(subscriptions))
			{
				try
				{
					var value = pair.Value.Serialize(_player);
					if (value == null)
						result.Remove(pair.Key);
					else
						result[pair.Key] = value;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return result;
		}

		internal static void Deserialize(Player _player, JsonObject _data)
		{
			foreach (var pair in new List<KeyValuePair<string, Subscription>>(subscriptions))
			{
				try
				{
					pair.Value.Deserialize(_player, JSONHelper.Get<object>(_data, pair.Key));
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		private static T Convert<T>(object _value)
		{
			T result;
			return _value != null && JsonObject.TryConvert(_value, out result) ? result : default(T);
		}
	}
}
