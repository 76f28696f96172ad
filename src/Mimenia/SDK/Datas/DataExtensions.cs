using System.Collections.Generic;

namespace Mimenia.SDK.Datas
{
    /// <summary>
    /// The SDK's collection extensions for files that import this namespace and not Mimenia.SDK;
    /// each one hands over to Mimenia.SDK.Extensions.
    /// </summary>
    public static class DataExtensions
    {
        public static void AddOnce<TKey, TValue>(this Dictionary<TKey, TValue> _dictionary, TKey _key, TValue _value)
        {
            Extensions.AddOnce(_dictionary, _key, _value);
        }

        public static T GetClamped<T>(this IList<T> _list, int _index)
        {
            return Extensions.GetClamped(_list, _index);
        }

        public static int IndexOf<T>(this T[] _array, T _item)
        {
            return Extensions.IndexOf(_array, _item);
        }
    }
}
