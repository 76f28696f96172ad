using System;
using Pathfinding;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Footprint and placement of an entity type on the map. Size is in grid cells (x and z; y is
    /// the height); the entrance positions are offsets from the entity's position.
    /// </summary>
    public class ComponentMapObjectSettings : ComponentSettingsBase
    {
        public enum DragLogicType
        {
            Default,
            Anywhere,
            WalkableOnly
        }

        public Vector3 Size = Vector3.one;
        public MapObject.Type ObjectType = MapObject.Type.House;
        public bool Draggable = true;
        public bool SpecifyEntrance;
        public Vector3 PreEntrancePosition;
        public Vector3 EntrancePosition;
        public float TentHeight;
        public Vector3 WorldSize = Vector3.one;
        public DragLogicType DragLogic;

        /// <summary>
        /// The rule for the cells an object may be dropped on; null keeps the map's own rule (free
        /// cells only).
        /// </summary>
        public Func<MapObject, EntityData, GraphNode, bool> GetDragLogic()
        {
            switch (DragLogic)
            {
                case DragLogicType.Anywhere:
                    return (_object, _data, _node) => _node != null;
                case DragLogicType.WalkableOnly:
                    return (_object, _data, _node) => _node != null && _node.Walkable && (_node.mapObject == null || _node.mapObject == _object);
                default:
                    return null;
            }
        }
    }
}
