/*
 * Reads a farm's animator name and animal flag from its filter values, and sets YardSize from the
 * x and z of the map footprint. GetPath returns the UnitPath of a UnitPathMono child of the view,
 * or null when there is no view or no such component.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using JetBrains.Annotations;
using UnityEngine;
using Payment = Mimenia.SDK.Payment;

namespace Mimenia.SDK.Entities
{
    [RequireComponent(typeof (ComponentFilter))]
    public class EntityFarm : EntityProducer
    {
        public Vector2 YardSize;

        public string AnimatorName { get; private set; }
        public bool IsAnimal { get; private set; }

        private FilterValuesLocalData GetFilter()
        {
            FilterValuesLocalData filter = Filter<FilterValuesGlobalData, FilterValuesLocalData>.GetLocals(EntityData);
            if (filter == null)
            {
                Debug.LogError("FilterValues not found!");
                return null;
            }
            return filter;
        }

        protected override void Init()
        {
            base.Init();

            FilterValuesLocalData filter = GetFilter();
            if (filter == null)
            {
                // Without filter values Init stops here, so AnimatorName stays null, IsAnimal
                // stays false and YardSize is unchanged.
                return;
            }

            AnimatorName = filter.GetValue("AnimatorName", string.Empty);
            IsAnimal = filter.GetValue("IsAnimal", false);

            ComponentMapObjectData data = GetData<ComponentMapObjectData>();
            // The footprint's z extent becomes the vector's y; for example, a 3 by 1 by 2
            // footprint gives (3, 2).
            YardSize = new Vector2(data.MapSize.x, data.MapSize.z);
        }

        public UnitPath GetPath()
        {
            if (ViewObject == null) return null;

            UnitPathMono pathMono = ViewObject.GetComponentInChildren<UnitPathMono>();
            return pathMono != null ? pathMono.Path : null;
        }
    }
}
