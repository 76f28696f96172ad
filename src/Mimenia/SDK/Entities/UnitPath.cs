using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Walking graph of a place: points (small areas a unit may stand in) joined by links. Point
    /// positions are local to Root when it is set (the path's owner in the scene).
    /// </summary>
    [Serializable]
    public class UnitPath
    {
        [Serializable]
        public class Point
        {
            public Vector3 Center;
            public Vector2 Size;
            [NonSerialized]
            public Transform Root;

            public Vector3 Position
            {
                get { return Root != null ? Root.TransformPoint(Center) : Center; }
            }

            /// <summary>
            /// A random spot inside the point's area.
            /// </summary>
            public Vector3 GetRandomPoint()
            {
                return Position + new Vector3(Random.Range(-0.5f, 0.5f) * Size.x, 0f, Random.Range(-0.5f, 0.5f) * Size.y);
            }
        }

        [Serializable]
        public class Node
        {
            public Point Point;
            public List<int> Links = new List<int>();
        }

        public List<Node> Nodes = new List<Node>();

        public void SetRoot(Transform _root)
        {
            foreach (var node in Nodes)
            {
                if (node.Point != null)
                    node.Point.Root = _root;
            }
        }

        /// <summary>
        /// The starting point, or null for an empty path.
        /// </summary>
        public Point GetFirst()
        {
            return Nodes.Count > 0 ? Nodes[0].Point : null;
        }

        /// <summary>
        /// A random node; for an empty path a node without a point.
        /// </summary>
        public Node GetRandom()
        {
            return Nodes.Count > 0 ? Nodes[Random.Range(0, Nodes.Count)] : new Node();
        }

        public Node Find(Point _point)
        {
            return Nodes.Find(t => t.Point == _point);
        }

        /// <summary>
        /// A random point linked to _from; without links, any other point (or _from itself).
        /// </summary>
        public Point GetNext(Point _from)
        {
            var node = Find(_from);
            if (node != null && node.Links.Count > 0)
            {
                int index = node.Links[Random.Range(0, node.Links.Count)];
                if (index >= 0 && index < Nodes.Count)
                    return Nodes[index].Point;
            }
            if (Nodes.Count <= 1)
                return GetFirst();
            Node other;
            do
            {
                other = GetRandom();
            } while (other == node);
            return other.Point;
        }
    }
}
