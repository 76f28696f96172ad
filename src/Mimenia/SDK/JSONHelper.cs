namespace Mimenia.SDK
{
	// Typed reads from save data. A missing object, a missing key, a null value or a value of another kind all
	// give the default, so a part may read its data without checking it first.
	public static class JSONHelper
	{
		public static T Get<T>(JsonObject _data, string _key)
		{
			return Get(_data, _key, default(T));
		}

		public static T Get<T>(JsonObject _data, string _key, T _default)
		{
			T value = _default;
			Get(_data, _key, ref value);
			return value;
		}

		// Leaves _value unchanged when there is nothing to read.
		public static bool Get<T>(JsonObject _data, string _key, ref T _value)
		{
			object raw;
			T result;
			if (_data == null || _key == null || !_data.TryGetValue(_key, out raw) || raw == null || !JsonObject.TryConvert(raw, out result))
				return false;
			_value = result;
			return true;
		}
	}
}
