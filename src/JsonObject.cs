/*
 * TryConvert is the conversion behind the Get helpers. It tries a direct type match, then an enum
 * from an integer, then an IConvertible change in the invariant culture, and returns false on
 * failure instead of throwing. Write maps values to JSON tokens by runtime type, recursing into
 * dictionaries and enumerables. Read maps parsed JSON back, choosing int, then long, then double
 * for numbers, so a whole float such as 2.0 reads back as an int.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Mimenia.SDK;

// A JSON object of the save data: string keys to numbers, strings, bools, JsonObject and
// JsonArray values. ToString writes it as JSON text and Parse reads it back.
public class JsonObject : Dictionary<string, object>
{
	public JsonObject()
	{
	}

	public static bool TryConvert<T>(object _value, out T _result)
	{
		_result = default(T);
		if (_value is T)
		{
			_result = (T)_value;
			return true;
		}
		if (_value == null)
			return !typeof(T).IsValueType;

		Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
		try
		{
			if (type.IsEnum)
			{
				// Enums convert through Int64, so an enum saved as a number reads back; a name
				// string throws FormatException and gives false.
				_result = (T)Enum.ToObject(type, Convert.ToInt64(_value, CultureInfo.InvariantCulture));
				return true;
			}
			if (_value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
			{
				_result = (T)Convert.ChangeType(_value, type, CultureInfo.InvariantCulture);
				return true;
			}
		}
		catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
		{
		}
		return false;
	}

	public override string ToString()
	{
		MemoryStream stream = new MemoryStream();
		using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			Write(writer, this);
		// The writer is disposed first so that it flushes into the stream before the bytes are
		// read.
		return Encoding.UTF8.GetString(stream.ToArray());
	}

	public static JsonObject Parse(string _json)
	{
		using (JsonDocument doc = JsonDocument.Parse(_json))
			return Read(doc.RootElement) as JsonObject;
	}

	private static void Write(Utf8JsonWriter _writer, object _value)
	{
		if (_value == null)
			_writer.WriteNullValue();
		else if (_value is string)
			_writer.WriteStringValue((string)_value);
		else if (_value is bool)
			_writer.WriteBooleanValue((bool)_value);
		else if (_value is Enum)
			_writer.WriteNumberValue(Convert.ToInt64(_value, CultureInfo.InvariantCulture));
		else if (_value is float || _value is double || _value is decimal)
			_writer.WriteNumberValue(Convert.ToDouble(_value, CultureInfo.InvariantCulture));
		else if (_value is ulong)
			_writer.WriteNumberValue((ulong)_value);
		else if (_value is IConvertible && ((IConvertible)_value).GetTypeCode() != TypeCode.Object && ((IConvertible)_value).GetTypeCode() != TypeCode.Char)
			_writer.WriteNumberValue(Convert.ToInt64(_value, CultureInfo.InvariantCulture));
		else if (_value is IDictionary<string, object>)
		{
			_writer.WriteStartObject();
			foreach (KeyValuePair<string, object> pair in (IDictionary<string, object>)_value)
			{
				_writer.WritePropertyName(pair.Key);
				Write(_writer, pair.Value);
			}
			_writer.WriteEndObject();
		}
		else if (_value is IEnumerable)
		{
			_writer.WriteStartArray();
			foreach (object item in (IEnumerable)_value)
				Write(_writer, item);
			_writer.WriteEndArray();
		}
		else
			_writer.WriteStringValue(_value.ToString());
	}

	private static object Read(JsonElement _element)
	{
		switch (_element.ValueKind)
		{
			case JsonValueKind.Object:
				JsonObject obj = new JsonObject();
				foreach (JsonProperty property in _element.EnumerateObject())
					obj[property.Name] = Read(property.Value);
				return obj;
			case JsonValueKind.Array:
				JsonArray array = new JsonArray();
				foreach (JsonElement item in _element.EnumerateArray())
					array.Add(Read(item));
				return array;
			case JsonValueKind.String:
				return _element.GetString();
			case JsonValueKind.Number:
				int i;
				// Example: 7 reads as int, 5000000000 as long, and 1.5 as double.
				if (_element.TryGetInt32(out i))
					return i;
				long l;
				if (_element.TryGetInt64(out l))
					return l;
				return _element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				// JSON null becomes null.
				return null;
		}
	}
}

// Reads that take a missing object (a part with no saved data) like an empty one.
public static class JsonObjectExtensions
{
	public static T Get<T>(this JsonObject _data, string _key, T _default)
	{
		object value;
		if (_data == null || !_data.TryGetValue(_key, out value))
			return _default;
		T result;
		// A value of the wrong type falls back to _default instead of throwing.
		return JsonObject.TryConvert(value, out result) ? result : _default;
	}

	// The value under the key, or a new empty one where there is none.
	public static T GetForced<T>(this JsonObject _data, string _key) where T : new()
	{
		object value;
		if (_data == null || !_data.TryGetValue(_key, out value) || value == null)
			return new T();
		T result;
		// Unlike Get, a value that is present but cannot be converted throws.
		if (!JsonObject.TryConvert(value, out result))
			throw new InvalidCastException("JSON value '" + _key + "' is not " + typeof(T).Name);
		return result;
	}
}
