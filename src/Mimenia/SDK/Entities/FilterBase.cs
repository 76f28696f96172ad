using System;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// A filter of the filter component: it names a kind of per-entity-type data (its locals),
    /// which each entity type keeps in its ComponentFilterSettings.
    /// </summary>
    [Serializable]
    public abstract class FilterBase
    {
        public string Name;
    }
}
