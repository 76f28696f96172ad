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
