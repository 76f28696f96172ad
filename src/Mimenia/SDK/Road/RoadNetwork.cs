using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

namespace Mimenia.SDK.Road
{
    /// <summary>
    /// Tiles laid on the nav grid, one per cell, kept with the player's save. A tile is paid at the
    /// price of the road builder that laid it; until it is paid it is a pending change that
    /// CancelChanges takes back.
    /// </summary>
    public abstract class RoadNetwork : MonoBehaviour
    {
        public readonly Dictionary<Int3, RoadPoint> Points = new Dictionary<Int3, RoadPoint>();

        private readonly List<RoadPoint> changes = new List<RoadPoint>();

        public EntityRoadBuilder RoadBuilder { get; set; }

        // The tiles a new game starts with (cells of the opening city), paid for already.
        public List<Vector3> DefaultPoints = new List<Vector3>();

        protected abstract string SaveKey { get; }

        protected virtual void Awake()
        {
            PlayerData.SerializationUnsubscribe(SaveKey);
            PlayerData.SerializationSubscribe<JsonObject>(SaveKey, Serialize, Deserialize);
        }

        protected virtual void OnDestroy()
        {
            PlayerData.SerializationUnsubscribe(SaveKey);
        }

        public void AddPoint(Vector3 _position)
        {
            Int3 cell = Snap(_position);
            if (Points.ContainsKey(cell))
            {
                return;
            }
            RoadPoint point = new RoadPoint(cell);
            Points.Add(cell, point);
            changes.Add(point);
            // TakeMoney answers at once when the player has the price; otherwise the payment window
            // answers later through the callbacks. A tile laid without a builder is free.
            if (RoadBuilder == null || RoadBuilder.TakeMoney(1, () => changes.Remove(point), () => Delete(new List<RoadPoint> { point })))
            {
                changes.Remove(point);
            }
        }

        public void Delete(List<RoadPoint> _points)
        {
            foreach (RoadPoint point in _points)
            {
                Points.Remove(point.Position);
                changes.Remove(point);
            }
        }

        public void CancelChanges()
        {
            Delete(new List<RoadPoint>(changes));
        }

        /// <summary>
        /// The centre of the nav grid cell holding the position; without a nav grid, of the
        /// one-unit cell.
        /// </summary>
        protected static Int3 Snap(Vector3 _position)
        {
            GraphNode node = AstarPath.active != null ? AstarPath.active.astarData.gridGraph.GetNearest(_position).node : null;
            if (node != null)
            {
                return node.position;
            }
            return (Int3)new Vector3(Mathf.Floor(_position.x) + 0.5f, 0f, Mathf.Floor(_position.z) + 0.5f);
        }

        /// <summary>
        /// The way over the tiles of the networks, cell by neighbouring cell of the nav grid, from
        /// the tile nearest _from to the tile nearest _to; null when the networks have no tiles or
        /// no tiles join those two.
        /// </summary>
        public static List<Vector3> FindWay(Vector3 _from, Vector3 _to, params RoadNetwork[] _networks)
        {
            Int3 start, end;
            if (!Nearest(_from, _networks, out start) || !Nearest(_to, _networks, out end))
            {
                return null;
            }
            int step = Mathf.RoundToInt((AstarPath.active != null ? AstarPath.active.astarData.gridGraph.nodeSize : 1f) * Int3.FloatPrecision);
            Int3[] sides = { new Int3(step, 0, 0), new Int3(-step, 0, 0), new Int3(0, 0, step), new Int3(0, 0, -step) };
            // Breadth first: every step costs the same, so the first time the end is reached is by a shortest way.
            Dictionary<Int3, Int3> cameFrom = new Dictionary<Int3, Int3> { { start, start } };
            Queue<Int3> open = new Queue<Int3>();
            open.Enqueue(start);
            while (open.Count > 0 && !cameFrom.ContainsKey(end))
            {
                Int3 cell = open.Dequeue();
                foreach (Int3 side in sides)
                {
                    Int3 next = cell + side;
                    if (!cameFrom.ContainsKey(next) && System.Array.Exists(_networks, n => n.Points.ContainsKey(next)))
                    {
                        cameFrom.Add(next, cell);
                        open.Enqueue(next);
                    }
                }
            }
            if (!cameFrom.ContainsKey(end))
            {
                return null;
            }
            List<Vector3> way = new List<Vector3> { (Vector3)end };
            for (Int3 cell = end; cell != start; cell = cameFrom[cell])
            {
                way.Insert(0, (Vector3)cameFrom[cell]);
            }
            return way;
        }

        private static bool Nearest(Vector3 _position, RoadNetwork[] _networks, out Int3 _nearest)
        {
            _nearest = Int3.zero;
            float best = float.MaxValue;
            foreach (RoadNetwork network in _networks)
            {
                foreach (Int3 cell in network.Points.Keys)
                {
                    Vector3 offset = (Vector3)cell - _position;
                    float distance = offset.x * offset.x + offset.z * offset.z;
                    if (distance < best)
                    {
                        best = distance;
                        _nearest = cell;
                    }
                }
            }
            return best < float.MaxValue;
        }

        private JsonObject Serialize(Player _player)
        {
            // Pending tiles are not paid for and are not saved.
            JsonArray cells = new JsonArray(Points.Count * 3);
            foreach (RoadPoint point in Points.Values)
            {
                if (!changes.Contains(point))
                {
                    cells.Add(point.Position.x);
                    cells.Add(point.Position.y);
                    cells.Add(point.Position.z);
                }
            }
            JsonObject data = new JsonObject();
            data["p"] = cells;
            return data;
        }

        private void Deserialize(Player _player, JsonObject _data)
        {
            Points.Clear();
            changes.Clear();
            JsonArray cells = _data != null ? _data.Get("p", (JsonArray)null) : null;
            if (cells == null)
            {
                // A save without this network (a new game) has the opening city's tiles.
                foreach (Vector3 position in DefaultPoints)
                {
                    Int3 cell = Snap(position);
                    Points[cell] = new RoadPoint(cell);
                }
                return;
            }
            for (int i = 0; i + 2 < cells.Count; i += 3)
            {
                Int3 cell = new Int3(cells[i].Cast(0), cells[i + 1].Cast(0), cells[i + 2].Cast(0));
                Points[cell] = new RoadPoint(cell);
            }
        }
    }
}
