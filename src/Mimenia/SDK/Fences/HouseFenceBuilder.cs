using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Pathfinding;
using UnityEngine;

namespace Mimenia.SDK.Fences
{
    /// <summary>
    /// The fences around houses: which house has which kind of fence (an entity type of the Fence
    /// category), kept with the player's save, and the fence pieces laid on the ring of grid
    /// cells around each fenced house, one of them a door.
    /// </summary>
    public class HouseFenceBuilder : MonoBehaviour
    {
        private const string SaveKey = "fences";

        private static HouseFenceBuilder instance;

        public FenceView FencePrefab;

        private readonly Dictionary<ushort, int> fences = new Dictionary<ushort, int>();
        private readonly Dictionary<ushort, List<FenceView>> views = new Dictionary<ushort, List<FenceView>>();

        public static HouseFenceBuilder Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<HouseFenceBuilder>();
                }
                if (instance == null)
                {
                    instance = new GameObject("HouseFenceBuilder").AddComponent<HouseFenceBuilder>();
                }
                return instance;
            }
        }

        private EntityData placing;
        private bool placingTakeMoney;

        private void Awake()
        {
            instance = this;
            // The fence piece shows its sprite (fence or door) on a renderer of its own.
            if (FencePrefab != null && FencePrefab.GetComponentInChildren<SpriteRenderer>(true) == null)
            {
                FencePrefab.gameObject.AddComponent<SpriteRenderer>();
            }
            PlayerData.SerializationUnsubscribe(SaveKey);
            PlayerData.SerializationSubscribe<JsonObject>(SaveKey, Serialize, Deserialize);
            Player.OnAfterLoaded += OnPlayerLoaded;
            EntityBase.OnEntityVisibility += OnEntityVisibility;
            EntityBase.OnEntityDestroy += OnEntityDestroy;
            Map.OnDragFinalize += OnDragFinalize;
        }

        private void OnDestroy()
        {
            PlayerData.SerializationUnsubscribe(SaveKey);
            Player.OnAfterLoaded -= OnPlayerLoaded;
            EntityBase.OnEntityVisibility -= OnEntityVisibility;
            EntityBase.OnEntityDestroy -= OnEntityDestroy;
            Map.OnDragFinalize -= OnDragFinalize;
        }

        /// <summary>
        /// A fence card pulled out of the shop: the fence goes to the house the finger lifts over, paid
        /// at its shop price when _takeMoney; lifted anywhere else, nothing is bought.
        /// </summary>
        public void StartPlacing(EntityData _fence, bool _takeMoney)
        {
            placing = _fence;
            placingTakeMoney = _takeMoney;
        }

        private void Update()
        {
            if (placing == null || Input.GetMouseButton(0))
            {
                return;
            }
            EntityData fence = placing;
            placing = null;
            if (GameCamera.instance == null)
            {
                return;
            }
            foreach (GameObject hit in GameCamera.instance.GetScreenPointObjects(Input.mousePosition))
            {
                MapObject map = hit.GetComponent<MapObject>();
                EntityBase house = map != null && map.data != null ? map.data.Entity : null;
                if (house != null && house.EntityData.Category == EntityCategory.House && house.Player != null && house.Player.IsCurrent())
                {
                    BuildFence(house, fence, placingTakeMoney);
                    return;
                }
            }
        }

        /// <summary>
        /// Gives the house a fence of kind _fence (in place of the one it had), paying its price first when
        /// _takeMoney, and lays it around the house.
        /// </summary>
        public void BuildFence(EntityBase _house, EntityData _fence, bool _takeMoney)
        {
            ushort id = _house.ID;
            Payment.EventHandler build = () =>
            {
                fences[id] = _fence.id;
                ReBuild(id);
            };
            if (_takeMoney)
            {
                Payment.Pay(_fence.Price(), StatisticTag.SHOP_BUY, build, null, _house.ViewGameObject);
            }
            else
            {
                build();
            }
        }

        public bool FenceExists(ushort _entityId)
        {
            return fences.ContainsKey(_entityId);
        }

        public bool FenceExists(ushort _entityId, int _fenceDataId)
        {
            int fence;
            return fences.TryGetValue(_entityId, out fence) && fence == _fenceDataId;
        }

        /// <summary>
        /// The shop price of the house's fence; null without a fence.
        /// </summary>
        public Item GetFencePrice(ushort _entityId)
        {
            EntityData fence = GetFenceData(_entityId);
            return fence != null ? fence.Price() : null;
        }

        /// <summary>
        /// The fence's coin bonus: its "coins" value in percent, 25 giving 0.25. 0 without a fence.
        /// </summary>
        public float GetCoinBonus(ushort _entityId)
        {
            EntityData fence = GetFenceData(_entityId);
            return fence != null ? FilterValues.GetValue<int>(fence, "coins", 0) / 100f : 0f;
        }

        public void DeleteFence(ushort _entityId)
        {
            fences.Remove(_entityId);
            ClearViews(_entityId);
        }

        public void ReBuild()
        {
            foreach (ushort entityId in new List<ushort>(fences.Keys))
            {
                ReBuild(entityId);
            }
        }

        /// <summary>
        /// Lays the house's fence anew around where the house stands now.
        /// </summary>
        public void ReBuild(ushort _entityId)
        {
            ClearViews(_entityId);
            EntityBase house = fences.ContainsKey(_entityId) && Player.Active != null ? Player.Active.Entities.GetEntityByID(_entityId) : null;
            ComponentMapObjectData map = house != null ? house.GetData<ComponentMapObjectData>() : null;
            if (map == null || map.mapObject == null || AstarPath.active == null || FencePrefab == null)
            {
                return;
            }
            GridGraph grid = AstarPath.active.astarData.gridGraph;
            Bounds inner = map.mapObject.BoundingBox;
            Bounds outer = inner;
            outer.Expand(new Vector3(grid.nodeSize * 2f, 0f, grid.nodeSize * 2f));
            List<GraphNode> covered = grid.GetNodesInArea(inner);
            List<GraphNode> ring = grid.GetNodesInArea(outer).FindAll(n => !covered.Contains(n));
            // The door faces the camera: the ring cell nearest the middle of the house's front edge.
            Vector3 front = new Vector3(inner.center.x, inner.center.y, inner.min.z);
            GraphNode door = null;
            foreach (GraphNode node in ring)
            {
                if (door == null || ((Vector3)node.position - front).sqrMagnitude < ((Vector3)door.position - front).sqrMagnitude)
                {
                    door = node;
                }
            }
            List<FenceView> laid = new List<FenceView>(ring.Count);
            foreach (GraphNode node in ring)
            {
                FenceView view = Instantiate(FencePrefab, transform);
                view.Tile = new FenceTile(node);
                view.Set();
                if (node != door || !view.SetDoor())
                {
                    view.SetFence();
                }
                laid.Add(view);
            }
            views[_entityId] = laid;
        }

        /// <summary>
        /// A tap on a fence piece brings the camera to its house.
        /// </summary>
        public void OnClick(FenceView _view)
        {
            foreach (KeyValuePair<ushort, List<FenceView>> pair in views)
            {
                if (!pair.Value.Contains(_view))
                {
                    continue;
                }
                EntityBase house = Player.Active.Entities.GetEntityByID(pair.Key);
                if (house != null)
                {
                    GameCamera.instance.ShowObject(house.ViewObjectTransform);
                }
                return;
            }
        }

        private EntityData GetFenceData(ushort _entityId)
        {
            int fence;
            return fences.TryGetValue(_entityId, out fence) ? EntityDatabase.instance[fence] : null;
        }

        private void ClearViews(ushort _entityId)
        {
            List<FenceView> laid;
            if (!views.TryGetValue(_entityId, out laid))
            {
                return;
            }
            foreach (FenceView view in laid)
            {
                if (view != null)
                {
                    Destroy(view.gameObject);
                }
            }
            views.Remove(_entityId);
        }

        // A fence whose house was not on the map yet (a city still loading) is laid once the house is shown.
        private void OnEntityVisibility(EntityView _view, bool _visible)
        {
            ushort id = _view.Entity.ID;
            if (_visible && fences.ContainsKey(id) && !views.ContainsKey(id))
            {
                ReBuild(id);
            }
        }

        // A fence goes with its house: it is laid anew where the house is dropped, and leaves the map and the save with
        // the house (into storage, sold).
        private void OnDragFinalize(MapObject _object)
        {
            EntityBase house = _object.data != null ? _object.data.Entity : null;
            if (house != null && fences.ContainsKey(house.ID))
            {
                ReBuild(house.ID);
            }
        }

        private void OnEntityDestroy(EntityBase _entity, bool _isClearing)
        {
            if (!_isClearing && _entity.EntityData.Category == EntityCategory.House && fences.ContainsKey(_entity.ID))
            {
                DeleteFence(_entity.ID);
            }
        }

        private void OnPlayerLoaded(Player _player, bool _isNew)
        {
            if (_player == Player.Active)
            {
                ReBuild();
            }
        }

        private JsonObject Serialize(Player _player)
        {
            JsonArray list = new JsonArray(fences.Count * 2);
            foreach (KeyValuePair<ushort, int> pair in fences)
            {
                list.Add((int)pair.Key);
                list.Add(pair.Value);
            }
            JsonObject data = new JsonObject();
            data["f"] = list;
            return data;
        }

        private void Deserialize(Player _player, JsonObject _data)
        {
            foreach (ushort entityId in new List<ushort>(views.Keys))
            {
                ClearViews(entityId);
            }
            fences.Clear();
            JsonArray list = _data != null ? _data.Get("f", (JsonArray)null) : null;
            if (list == null)
            {
                return;
            }
            for (int i = 0; i + 1 < list.Count; i += 2)
            {
                fences[list[i].Cast<ushort>()] = list[i + 1].Cast(0);
            }
        }
    }
}
