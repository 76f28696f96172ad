using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// The filter locals of one entity type: named values and/or a list of database entries.
    /// </summary>
    public class ComponentFilterSettings : ComponentSettingsBase
    {
        public FilterValuesLocalData Values;
        public FilterDatabaseLocalData Database;

        /// <summary>
        /// The locals of the given kind, or null when this entity type has none.
        /// </summary>
        public T GetValue<T>() where T : class
        {
            if (Values is T values)
                return values;
            if (Database is T database)
                return database;
            return null;
        }
    }
}
