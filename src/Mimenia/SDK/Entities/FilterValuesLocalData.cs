/*
 * Stores key/text pairs in a serializable list and converts a value when it is read. GetValue
 * finds the first pair with the key and runs TryConvert, which picks a path by the target type.
 * Database entry types are looked up in the item, entity or task database, by id when the text is
 * an integer and by name otherwise. Any failed conversion, or a null result, makes GetValue return
 * the given default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mimenia.SDK.Quests;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Named values of one entity type, kept as text. A database entry value (ItemData, EntityData,
    /// TaskData) is written as its id or its name.
    /// </summary>
    [Serializable]
    public class FilterValuesLocalData
    {
        [Serializable]
        public class Value
        {
            public string Key;
            public string Data;

            public Value()
            {
            }

            public Value(string _key, string _data)
            {
                Key = _key;
                Data = _data;
            }
        }

        public List<Value> Values = new List<Value>();

        /// <summary>
        /// Returns _def when the key is missing or its text does not convert to T.
        /// </summary>
        public T GetValue<T>(string _key, T _def)
        {
            // With duplicate keys, the first matching pair wins.
            var value = Values.Find(t => t.Key == _key);
            if (value == null || value.Data == null)
                return _def;
            object result;
            return TryConvert(value.Data, typeof(T), out result) ? (T) result : _def;
        }

        public static bool TryConvert(string _text, Type _type, out object _result)
        {
            _result = null;
            // Spaces around the text are trimmed before every conversion, strings included.
            _text = _text.Trim();
            try
            {
                if (_type == typeof(string))
                    _result = _text;
                else if (typeof(DatabaseEntry).IsAssignableFrom(_type))
                    _result = FindEntry(_type, _text);
                else if (_type == typeof(bool))
                    _result = _text == "1" || string.Equals(_text, "true", StringComparison.OrdinalIgnoreCase);
                else if (_type.IsEnum)
                    _result = Enum.Parse(_type, _text, true);
                else
                    _result = Convert.ChangeType(_text, _type, CultureInfo.InvariantCulture);
            } catch (Exception)
            {
                return false;
            }
            // A null result, such as an entry that was not found, counts as a failure.
            return _result != null;
        }

        private static DatabaseEntry FindEntry(Type _type, string _text)
        {
            Database database = null;
            if (typeof(ItemData).IsAssignableFrom(_type))
                database = ItemDatabase.instance;
            else if (typeof(EntityData).IsAssignableFrom(_type))
                database = EntityDatabase.instance;
            else if (typeof(TaskData).IsAssignableFrom(_type))
                database = TaskDatabase.instance;
            if (database == null)
                return null;
            int id;
            // Example: "12" looks up id 12, and any text that is not an integer looks up by name;
            // an entry whose name is all digits can only be found by id.
            DatabaseEntry entry = int.TryParse(_text, NumberStyles.Integer, CultureInfo.InvariantCulture, out id)
                ? database[id]
                : database[_text];
            // An entry of another type that has the same id is rejected.
            return entry != null && _type.IsInstanceOfType(entry) ? entry : null;
        }
    }
}
