using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Puts an entity on the map grid: its view gets a MapObject that holds cells, takes taps and
    /// can be dragged.
    /// </summary>
    public class ComponentMapObject : ComponentBase<ComponentMapObjectSettings, ComponentMapObjectData>
    {
        public override string NameShort() => "MAP";

        public override string NameFull() => "Map object";

        /// <summary>
        /// World footprint of the entity (its position and map size), or null for an entity that is
        /// not on the map.
        /// </summary>
        public static Bounds? GetBounds(EntityBase _entity)
        {
            if (_entity == null)
                return null;
            var data = _entity.GetData<ComponentMapObjectData>();
            if (data == null)
                return null;
            if (data.mapObject != null)
                return data.mapObject.BoundingBox;
            return new Bounds(_entity.ViewObjectWorldPosition, data.MapSize);
        }
    }
}
