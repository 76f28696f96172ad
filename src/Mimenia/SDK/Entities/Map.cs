using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// The map grid of the scene's A* grid graph: which map object holds each cell, where objects
    /// snap, and the drag of one object at a time. A move drop on taken cells is refused and, when
    /// the cancel is allowed, the object goes back; an object being placed stays in the drag until
    /// it is dropped on free cells or cancelled.
    /// </summary>
    public class Map : MonoBehaviour
    {
        public delegate void DragCancelHandler(ref bool _isAllowed, bool _isFailed);

        public static event Action<MapObject> OnDragFinalize;
        public static event DragCancelHandler BeforeDragCancel;

        private static Map _instance;

        private Vector3 dragStartPosition;
        private Action onDrop;
        private Action onCancel;

        public MapObject CurrenltyDragged { get; private set; }
        public MapObject Selected { get; private set; }

        /// <summary>
        /// True while the dragged object is being placed (see MapObject.StartDrag).
        /// </summary>
        public bool IsPlacing { get; private set; }

        public static bool HasInstance
        {
            get { return _instance != null; }
        }

        /// <summary>
        /// The scene's map, made on first use when the scene has none.
        /// </summary>
        public static Map instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<Map>() ?? new GameObject("Map").AddComponent<Map>();
                return _instance;
            }
        }

        public static GridGraph Grid
        {
            get { return AstarPath.active != null && AstarPath.active.astarData != null ? AstarPath.active.astarData.gridGraph : null; }
        }

        private void Awake()
        {
            if (_instance == null)
                _instance = this;
        }

        private void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
        }

        #region grid
        /// <summary>
        /// Moves a footprint of _size cells so it covers whole cells: an odd side is centred on a
        /// cell, an even side on a cell edge.
        /// </summary>
        public static Vector3 SnapToNavGrid(Vector3 _position, Vector3 _size)
        {
            var grid = Grid;
            float nodeSize = grid != null ? grid.nodeSize : 1f;
            Vector3 origin = grid != null
                ? grid.center - new Vector3(grid.width * nodeSize * 0.5f, 0f, grid.depth * nodeSize * 0.5f)
                : Vector3.zero;
            _position.x = Snap(_position.x, origin.x, nodeSize, _size.x);
            _position.z = Snap(_position.z, origin.z, nodeSize, _size.z);
            return _position;
        }

        private static float Snap(float _value, float _origin, float _nodeSize, float _size)
        {
            int cells = Mathf.Max(1, Mathf.CeilToInt(_size - 0.001f));
            float local = (_value - _origin) / _nodeSize;
            float snapped = cells % 2 == 1 ? Mathf.Floor(local) + 0.5f : Mathf.Round(local);
            return _origin + snapped * _nodeSize;
        }

        /// <summary>
        /// Whether _object fits at _position: every cell of its footprint lies on the grid, outside
        /// locked areas, and is free (or its own, and no road or path tile), or passes the object's
        /// own node rule when it has one.
        /// </summary>
        public static bool CheckFreeSpace(MapObject _object, Vector3 _position)
        {
            var grid = Grid;
            if (grid == null || _object == null)
                return true;
            Vector3 size = _object.Size;
            int cellsX = Mathf.Max(1, Mathf.CeilToInt(size.x - 0.001f));
            int cellsZ = Mathf.Max(1, Mathf.CeilToInt(size.z - 0.001f));
            var nodes = grid.GetNodesInArea(new Bounds(_position, new Vector3(cellsX * grid.nodeSize, size.y, cellsZ * grid.nodeSize)));
            if (nodes.Count < cellsX * cellsZ)
                return false;
            var data = _object.data;
            var rule = data != null ? data.IsNodeAvailable : null;
            EntityData entity = data != null && data.Entity != null ? data.Entity.EntityData : null;
            foreach (var node in nodes)
            {
                // Land of an area still locked is not built on.
                Area area = AreaManager.GetArea(node.area);
                if (area != null && !area.Unlocked)
                    return false;
                if (rule != null)
                {
                    if (!rule(_object, entity, node))
                        return false;
                    continue;
                }
                var holder = node.mapObject;
                if (holder == _object)
                    continue;
                if (!node.Walkable || holder != null && holder.ObjectType != MapObject.Type.Unit)
                    return false;
                // A road or path tile holds its cell.
                if (Road.TheRoad.Instance.Points.ContainsKey(node.position) || Road.Path.Instance.Points.ContainsKey(node.position))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gives _object the cells inside _bounds in place of those it held. With _applyRect the
        /// cells are also closed to walking. A Unit holds no cells. Cells held by another object
        /// stay with it.
        /// </summary>
        public static void ApplyNavArea(Bounds _bounds, MapObject _object, bool applyRect)
        {
            if (_object == null)
                return;
            ReleaseNavArea(_object);
            _object.SetOnMap(true);
            var grid = Grid;
            if (grid == null || _object.ObjectType == MapObject.Type.Unit)
                return;

            foreach (var node in grid.GetNodesInArea(_bounds))
            {
                if (node.mapObject != null && node.mapObject != _object)
                    continue;
                node.mapObject = _object;
                if (applyRect && node.Walkable)
                {
                    node.Walkable = false;
                    node.WalkBlocked = true;
                }
                _object.TakenNodes.Add(node);
            }

            // The entrance cells of a building are kept clear: nothing is spawned there.
            var data = _object.data;
            if (data != null && data.Settings.SpecifyEntrance)
            {
                Vector3 position = _object.transform.position;
                AddSafety(grid.GetNearest(position + data.Settings.PreEntrancePosition).node, _object);
                AddSafety(grid.GetNearest(position + data.Settings.EntrancePosition).node, _object);
            }
        }

        private static void AddSafety(GraphNode _node, MapObject _object)
        {
            if (_node == null || _object.SafetyNodes.Contains(_node))
                return;
            _node.SafetyZones.Add(_object);
            _object.SafetyNodes.Add(_node);
        }

        /// <summary>
        /// Frees every cell _object holds and opens again the ones it closed to walking.
        /// </summary>
        public static void ReleaseNavArea(MapObject _object)
        {
            if (ReferenceEquals(_object, null))
                return;
            foreach (var node in _object.TakenNodes)
            {
                if (!ReferenceEquals(node.mapObject, _object))
                    continue;
                node.mapObject = null;
                if (node.WalkBlocked)
                {
                    node.Walkable = true;
                    node.WalkBlocked = false;
                }
            }
            _object.TakenNodes.Clear();
            foreach (var node in _object.SafetyNodes)
                node.SafetyZones.Remove(_object);
            _object.SafetyNodes.Clear();
            _object.SetOnMap(false);
        }
        #endregion

        #region selection and drag
        public void Select(MapObject _object)
        {
            Selected = _object;
        }

        /// <summary>
        /// Starts dragging _object off its cells. With _onDrop the object is being placed.
        /// </summary>
        public bool BeginDrag(MapObject _object, Action _onDrop = null, Action _onCancel = null)
        {
            if (_object == null)
                return false;
            if (CurrenltyDragged != null && CurrenltyDragged != _object)
                DeselectCurrentMapObject(CurrenltyDragged.transform);
            CurrenltyDragged = _object;
            Selected = _object;
            IsPlacing = _onDrop != null || _onCancel != null;
            onDrop = _onDrop;
            onCancel = _onCancel;
            dragStartPosition = _object.transform.position;
            ReleaseNavArea(_object);
            Transform bubbles = BubbleRoot(_object);
            if (IsPlacing && bubbles != null)
                Bubbles.ShowConfirm(bubbles, () => CancelDrag());
            return true;
        }

        /// <summary>
        /// Moves the dragged object to the cells under _worldPosition.
        /// </summary>
        public void DragTo(Vector3 _worldPosition)
        {
            var obj = CurrenltyDragged;
            if (obj == null)
                return;
            Vector3 position = SnapToNavGrid(_worldPosition, obj.Size);
            position.y = obj.transform.position.y;
            var entity = obj.data != null ? obj.data.Entity : null;
            if (entity != null && entity.ViewObject != null)
                entity.ViewObjectWorldPosition = position;
            else
                obj.transform.position = position;
        }

        /// <summary>
        /// Puts the dragged object down where it stands. On taken cells a move is cancelled as a
        /// failure and a placement goes on; false in both cases.
        /// </summary>
        public bool Drop()
        {
            var obj = CurrenltyDragged;
            if (obj == null)
                return false;
            if (!CheckFreeSpace(obj, obj.transform.position))
            {
                if (!IsPlacing)
                    Cancel(true);
                return false;
            }
            var drop = onDrop;
            Finish();
            obj.ApplyToMap();
            if (OnDragFinalize != null)
                OnDragFinalize(obj);
            if (drop != null)
                drop();
            return true;
        }

        /// <summary>
        /// Ends the drag without placing; BeforeDragCancel handlers may refuse.
        /// </summary>
        public bool CancelDrag()
        {
            return CurrenltyDragged != null && Cancel(false);
        }

        private bool Cancel(bool _isFailed)
        {
            bool allowed = true;
            if (BeforeDragCancel != null)
                BeforeDragCancel(ref allowed, _isFailed);
            if (!allowed)
                return false;
            var obj = CurrenltyDragged;
            var cancel = onCancel;
            bool placing = IsPlacing;
            Finish();
            if (!placing && obj != null)
            {
                var entity = obj.data != null ? obj.data.Entity : null;
                if (entity != null && entity.ViewObject != null)
                    entity.ViewObjectWorldPosition = dragStartPosition;
                else
                    obj.transform.position = dragStartPosition;
                obj.ApplyToMap();
            }
            if (cancel != null)
                cancel();
            return true;
        }

        /// <summary>
        /// Drops the selection of the object under _transform; a drag of it ends where it stands,
        /// with no callbacks.
        /// </summary>
        public void DeselectCurrentMapObject(Transform _transform)
        {
            if (CurrenltyDragged != null && (_transform == null || CurrenltyDragged.transform == _transform))
            {
                var obj = CurrenltyDragged;
                Finish();
                if (obj != null)
                    obj.ApplyToMap();
            }
            if (Selected != null && (_transform == null || Selected.transform == _transform))
                Selected = null;
        }

        private void Finish()
        {
            var obj = CurrenltyDragged;
            Transform bubbles = BubbleRoot(obj);
            if (IsPlacing && bubbles != null)
                Bubbles.HideConfirm(bubbles);
            CurrenltyDragged = null;
            IsPlacing = false;
            onDrop = null;
            onCancel = null;
        }

        private static Transform BubbleRoot(MapObject _object)
        {
            if (_object == null || _object.data == null || _object.data.Entity == null)
                return null;
            return _object.data.Entity.BubbleNode;
        }
        #endregion
    }
}
