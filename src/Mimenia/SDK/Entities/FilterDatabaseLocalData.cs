using System;
using System.Collections.Generic;
using Mimenia.SDK.Quests;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Database entries of one entity type, kept as ids of the named database ("Tasks", "Items" or
    /// "Entities"); ids that the database lacks are left out.
    /// </summary>
    [Serializable]
    public class FilterDatabaseLocalData
    {
        public string Database = "Tasks";
        public List<int> Ids = new List<int>();

        [NonSerialized]
        private List<DatabaseEntry> cache;

        public IList<DatabaseEntry> entries
        {
            get
            {
                if (cache == null || cache.Count == 0)
                {
                    cache = new List<DatabaseEntry>(Ids.Count);
                    Database database = GetDatabase();
                    if (database != null)
                    {
                        foreach (int id in Ids)
                        {
                            var entry = database[id];
                            if (entry != null)
                                cache.Add(entry);
                        }
                    }
                }
                return cache;
            }
        }

        /// <summary>
        /// The first entry, or null when there is none.
        /// </summary>
        public DatabaseEntry Entry
        {
            get { return entries.Count > 0 ? entries[0] : null; }
        }

        private Database GetDatabase()
        {
            switch (Database)
            {
                case "Items":
                    return ItemDatabase.instance;
                case "Entities":
                    return EntityDatabase.instance;
                default:
                    return TaskDatabase.instance;
            }
        }
    }
}
