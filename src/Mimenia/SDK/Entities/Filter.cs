using System;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Filter with data shared by all entity types (TGlobal) and data of one entity type (TLocal).
    /// </summary>
    [Serializable]
    public class Filter<TGlobal, TLocal> : FilterBase
        where TGlobal : class, new()
        where TLocal : class
    {
        public TGlobal Global = new TGlobal();

        /// <summary>
        /// Null when the entity type has no filter settings or no locals of this kind.
        /// </summary>
        public static TLocal GetLocals(EntityData _data)
        {
            if (_data == null)
                return null;
            var settings = _data.GetSettings<ComponentFilterSettings>();
            return settings != null ? settings.GetValue<TLocal>() : null;
        }
    }
}
