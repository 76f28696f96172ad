/*
 * Holds the single car road network as a scene-wide instance, saved under the key "road", and
 * finds the road point nearest to a pathfinding node.
 */
using Pathfinding;
using UnityEngine;

namespace Mimenia.SDK.Road
{
    /// <summary>
    /// The highway: the roads cars drive on.
    /// </summary>
    public class TheRoad : RoadNetwork
    {
        private static TheRoad instance;

        public static TheRoad Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<TheRoad>();
                }
                if (instance == null)
                {
                    instance = new GameObject("TheRoad").AddComponent<TheRoad>();
                }
                return instance;
            }
        }

        protected override string SaveKey
        {
            get { return "road"; }
        }

        protected override void Awake()
        {
            // Awake claims the instance, so a road loaded with the scene takes precedence over one
            // that Instance would create.
            instance = this;
            base.Awake();
        }

        /// <summary>
        /// The road tile nearest to the node; the node's own position while there is no road.
        /// </summary>
        public static Vector3 GetNearestRoadPoint(GraphNode _node)
        {
            Vector3 target = (Vector3)_node.position;
            Vector3 nearest = target;
            float best = float.MaxValue;
            // A linear scan over all points that compares squared distances, which rank points the
            // same as true distances without a square root; on a tie, the point met first is kept.
            // If Instance has to create an empty road, the loop does not run and the node's
            // position is returned.
            foreach (RoadPoint point in Instance.Points.Values)
            {
                float distance = (point.PointToWorld3D - target).sqrMagnitude;
                if (distance < best)
                {
                    best = distance;
                    nearest = point.PointToWorld3D;
                }
            }
            return nearest;
        }
    }
}
