using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Mimenia.SDK.Entities;
using Pathfinding;

/// <summary>
/// The game's own data on the A* grid nodes: the map object holding the cell, the map objects
/// whose safety zone (a building's entrance) covers it, and whether the map closed it to walking.
/// Kept beside the nodes, so a rescanned grid starts empty.
/// </summary>
public static class GraphNodeExtensions
{
    private class NodeMapData
    {
        public MapObject MapObject;
        public readonly List<MapObject> SafetyZones = new List<MapObject>();
        public bool WalkBlocked;
    }

    private static readonly ConditionalWeakTable<GraphNode, NodeMapData> table = new ConditionalWeakTable<GraphNode, NodeMapData>();

    extension(GraphNode node)
    {
        public MapObject mapObject
        {
            get { return table.TryGetValue(node, out var data) ? data.MapObject : null; }
            set { table.GetOrCreateValue(node).MapObject = value; }
        }

        public List<MapObject> SafetyZones
        {
            get { return table.GetOrCreateValue(node).SafetyZones; }
        }

        internal bool WalkBlocked
        {
            get { return table.TryGetValue(node, out var data) && data.WalkBlocked; }
            set { table.GetOrCreateValue(node).WalkBlocked = value; }
        }
    }
}
