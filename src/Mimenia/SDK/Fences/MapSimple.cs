using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

namespace Mimenia.SDK.Fences
{
    /// <summary>
    /// Places small static objects (fence pieces) on grid cells, outside the map's own nav
    /// objects, and keeps track of where each one stands.
    /// </summary>
    public class MapSimple
    {
        public static readonly MapSimple Instance = new MapSimple();

        private readonly Dictionary<IMapObject, Int3> placed = new Dictionary<IMapObject, Int3>();

        /// <summary>
        /// A negative sorting order is taken from the cell: cells nearer the camera (smaller x + z)
        /// are drawn over the ones behind them.
        /// </summary>
        public void ObjectPut(IMapObject _object, Int3 _position, int _sortingOrder)
        {
            Vector3 position = (Vector3)_position;
            _object.transform.position = position;
            placed[_object] = _position;
            int order = _sortingOrder >= 0 ? _sortingOrder : -Mathf.RoundToInt((position.x + position.z) * 10f);
            foreach (SpriteRenderer sprite in _object.gameObject.GetComponentsInChildren<SpriteRenderer>(true))
            {
                sprite.sortingOrder = order;
            }
        }

        public void ObjectRemove(IMapObject _object)
        {
            placed.Remove(_object);
        }
    }
}
