// Stand-in for the A* Pathfinding Project (grid graph only): nodes on a grid, nearest node and area queries.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    // One cell of the grid. The game attaches its own data (map object, safety zones) from its side, so those names stay free here.
    public class GraphNode
    {
        public Int3 position;
        public int area;
        public bool Walkable { get; set; } = true;
        public int NodeIndex { get; internal set; }

        public override string ToString() => "GraphNode " + NodeIndex + " " + (Vector3)position;
    }

    public struct NNInfo
    {
        public GraphNode node;
        public Vector3 clampedPosition;

        public NNInfo(GraphNode node, Vector3 clampedPosition) { this.node = node; this.clampedPosition = clampedPosition; }
    }

    // The grid lies in the XZ plane (Y is height), as A* grid graphs do and as the game's map does: positions such as
    // EntityPirate's start (23, 0, 25), the fences' footprint (0.5, 0, 0.5), the zone planes inset on X and Z
    // (ZoneBorderPlaneScaled) and the cars' offsets (1, 0, 0) / (0, 0, 1) keep Y at 0. Area queries ignore Y.
    // Cell (x, z) spans origin + [x, x+1) * nodeSize on X and [z, z+1) * nodeSize on Z; its node sits at the cell's centre,
    // at the height of `center`. NodeIndex is z * width + x.
    public class GridGraph
    {
        public readonly int width, depth;
        public readonly float nodeSize;
        public readonly Vector3 center;
        public readonly GraphNode[] nodes;

        public GridGraph(int width, int depth, float nodeSize, Vector3 center)
        {
            this.width = Math.Max(width, 0);
            this.depth = Math.Max(depth, 0);
            this.nodeSize = nodeSize > 0f ? nodeSize : 1f;
            this.center = center;
            nodes = new GraphNode[this.width * this.depth];
            for (int z = 0; z < this.depth; z++)
                for (int x = 0; x < this.width; x++)
                    nodes[z * this.width + x] = new GraphNode { NodeIndex = z * this.width + x, position = (Int3)NodeCenter(x, z) };
        }

        Vector3 Origin => new Vector3(center.x - width * nodeSize * 0.5f, center.y, center.z - depth * nodeSize * 0.5f);
        Vector3 NodeCenter(int x, int z) => Origin + new Vector3((x + 0.5f) * nodeSize, 0f, (z + 0.5f) * nodeSize);

        public GraphNode GetNode(int x, int z) => x >= 0 && z >= 0 && x < width && z < depth ? nodes[z * width + x] : null;

        // The node whose cell holds the point; outside the grid, the node of the closest cell.
        public NNInfo GetNearest(Vector3 position)
        {
            if (nodes.Length == 0) return new NNInfo(null, position);
            Vector3 o = Origin;
            int x = Mathf.Clamp(Mathf.FloorToInt((position.x - o.x) / nodeSize), 0, width - 1);
            int z = Mathf.Clamp(Mathf.FloorToInt((position.z - o.z) / nodeSize), 0, depth - 1);
            var clamped = new Vector3(Mathf.Clamp(position.x, o.x + x * nodeSize, o.x + (x + 1) * nodeSize), position.y,
                                      Mathf.Clamp(position.z, o.z + z * nodeSize, o.z + (z + 1) * nodeSize));
            return new NNInfo(nodes[z * width + x], clamped);
        }

        // The nodes whose centre lies inside the bounds on X and Z (edges included), row by row.
        public List<GraphNode> GetNodesInArea(Bounds b)
        {
            var list = new List<GraphNode>();
            if (nodes.Length == 0) return list;
            Vector3 o = Origin, lo = b.min, hi = b.max;
            int x0 = Mathf.Clamp(Mathf.FloorToInt((lo.x - o.x) / nodeSize) - 1, 0, width - 1), x1 = Mathf.Clamp(Mathf.FloorToInt((hi.x - o.x) / nodeSize) + 1, 0, width - 1);
            int z0 = Mathf.Clamp(Mathf.FloorToInt((lo.z - o.z) / nodeSize) - 1, 0, depth - 1), z1 = Mathf.Clamp(Mathf.FloorToInt((hi.z - o.z) / nodeSize) + 1, 0, depth - 1);
            for (int z = z0; z <= z1; z++)
                for (int x = x0; x <= x1; x++)
                {
                    Vector3 c = NodeCenter(x, z);
                    if (c.x >= lo.x && c.x <= hi.x && c.z >= lo.z && c.z <= hi.z) list.Add(nodes[z * width + x]);
                }
            return list;
        }
    }
}
