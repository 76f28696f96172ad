namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Reads one named value of an entity type's value filter.
    /// </summary>
    public static class FilterValues
    {
        public static T GetValue<T>(EntityData _data, string _key, T _def)
        {
            var locals = Filter<FilterValuesGlobalData, FilterValuesLocalData>.GetLocals(_data);
            return locals != null ? locals.GetValue(_key, _def) : _def;
        }
    }
}
