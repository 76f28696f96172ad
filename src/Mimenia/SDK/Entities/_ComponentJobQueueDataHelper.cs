using System.Collections.Generic;
using Mimenia.SDK.Items;

namespace Mimenia.SDK.Entities
{
    public static class _ComponentJobQueueDataHelper
    {
        /// <summary>
        /// Claims every drop with each item's count multiplied by its koef (see GetBonusKoef).
        /// </summary>
        public static bool ClaimDropAll(this ComponentJobQueueData _data, bool _forced, Dictionary<ItemData, float> _koefs, DisplayType _displayType)
        {
            if (!_data.GotDrop())
                return false;
            return _data.Claim(new List<EntityDrop>(_data.GetDrop()), _forced, _koefs, _displayType).Claimed.Count > 0;
        }

        /// <summary>
        /// The next entity of the same category and player after _entity, in the controller's
        /// order and wrapping round, that has a job queue; with _withJob its queue must be working.
        /// </summary>
        public static EntityBase GetNextByCategory(EntityBase _entity, bool _withJob)
        {
            if (_entity == null || _entity.Controller == null)
                return null;
            var list = _entity.Controller.GetEntities(_entity.EntityData.Category);
            int start = list.IndexOf(_entity);
            for (int i = 1; i <= list.Count; i++)
            {
                var next = list[(start + i + list.Count) % list.Count];
                if (next == _entity)
                    continue;
                var data = next.GetData<ComponentJobQueueData>();
                if (data != null && (!_withJob || data.GotJob()))
                    return next;
            }
            return null;
        }
    }
}
