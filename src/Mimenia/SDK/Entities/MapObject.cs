using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// An entity's model on the map grid. It holds the grid cells under its footprint (unless it is
    /// a Unit), follows its own moves, turns a tap into a selection of its entity and can be
    /// dragged to another free spot.
    /// </summary>
    [DisallowMultipleComponent]
    public class MapObject : MonoBehaviour, IClickable, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum Type
        {
            House,
            Unit,
            Decoration,
            Road
        }

        public static readonly List<MapObject> objectList = new List<MapObject>();

        /// <summary>
        /// Raised each time every map object has its collider up.
        /// </summary>
        public static event Action OnAllCollidersActivated;

        [NonSerialized]
        public ComponentMapObjectData data;

        public bool Draggable = true;

        public Transform ScalingRoot;

        private readonly List<GraphNode> nodes = new List<GraphNode>();
        private readonly List<GraphNode> safetyNodes = new List<GraphNode>();
        private bool collidersActive;
        private bool isOnMap;
        private Vector3 appliedPosition;
        private Vector3 baseScale = Vector3.one;

        public Vector3 Size
        {
            get { return data != null ? data.MapSize : Vector3.one; }
        }

        public Type ObjectType
        {
            get { return data != null ? data.ObjectType : Type.House; }
        }

        public bool IsDragged
        {
            get { return Map.HasInstance && Map.instance.CurrenltyDragged == this; }
        }

        public bool CanDrag
        {
            get
            {
                return Draggable && data != null && data.IsDraggable && ObjectType != Type.Unit
                       && data.Entity != null && data.Entity.Player != null && data.Entity.Player.IsCurrent();
            }
        }

        public Bounds BoundingBox
        {
            get { return new Bounds(transform.position, Size); }
        }

        /// <summary>
        /// The footprint rounded up to whole cells, so a part cell still counts as a cell.
        /// </summary>
        public Bounds BoundingBoxCeiled
        {
            get
            {
                Vector3 size = Size;
                return new Bounds(transform.position, new Vector3(Mathf.Max(1f, Mathf.Ceil(size.x)), size.y, Mathf.Max(1f, Mathf.Ceil(size.z))));
            }
        }

        /// <summary>
        /// Grid cells under the footprint.
        /// </summary>
        public IEnumerable<GraphNode> Nodes
        {
            get
            {
                var grid = Map.Grid;
                return grid != null ? grid.GetNodesInArea(BoundingBoxCeiled) : new List<GraphNode>();
            }
        }

        /// <summary>
        /// The ring of cells around the footprint, where decorations give their bonus.
        /// </summary>
        public IEnumerable<GraphNode> BonusNodes
        {
            get
            {
                var grid = Map.Grid;
                if (grid == null)
                    return new List<GraphNode>();
                Bounds ring = BoundingBoxCeiled;
                ring.Expand(new Vector3(grid.nodeSize * 2f, 0f, grid.nodeSize * 2f));
                var result = grid.GetNodesInArea(ring);
                foreach (var node in Nodes)
                    result.Remove(node);
                return result;
            }
        }

        private void Awake()
        {
            if (ScalingRoot == null)
                ScalingRoot = transform;
            baseScale = ScalingRoot.localScale;
            objectList.Add(this);
        }

        private void Start()
        {
            RequestColliders();
        }

        private void Update()
        {
            // Moves made by code (not by a drag) take the new cells on the next frame.
            if (isOnMap && !IsDragged && transform.position != appliedPosition)
                ApplyToMap();
        }

        private void OnDestroy()
        {
            RemoveFromMap();
            objectList.Remove(this);
        }

        #region map
        /// <summary>
        /// Takes the cells under the footprint again, or frees them for a Unit.
        /// </summary>
        public void ApplyToMap()
        {
            if (IsDragged)
                return;
            Map.ApplyNavArea(BoundingBox, this, ObjectType == Type.House);
        }

        public void RemoveFromMap()
        {
            Map.ReleaseNavArea(this);
        }

        internal List<GraphNode> TakenNodes
        {
            get { return nodes; }
        }

        internal List<GraphNode> SafetyNodes
        {
            get { return safetyNodes; }
        }

        internal void SetOnMap(bool _isOnMap)
        {
            isOnMap = _isOnMap;
            appliedPosition = transform.position;
        }

        /// <summary>
        /// Puts a box collider over the footprint so taps can hit the object.
        /// </summary>
        public void RequestColliders()
        {
            var box = GetComponent<BoxCollider>();
            if (box == null)
                box = gameObject.AddComponent<BoxCollider>();
            box.size = Size;
            box.enabled = true;
            collidersActive = true;
            if (objectList.TrueForAll(t => t == null || t.collidersActive) && OnAllCollidersActivated != null)
                OnAllCollidersActivated();
        }
        #endregion

        #region input
        public void OnTap()
        {
            if (data != null)
                data.OnObjectSelect();
        }

        public void OnPointerClick(PointerEventData _eventData)
        {
            OnTap();
        }

        public void OnBeginDrag(PointerEventData _eventData)
        {
            if (!IsDragged && CanDrag)
                Map.instance.BeginDrag(this);
        }

        public void OnDrag(PointerEventData _eventData)
        {
            if (IsDragged)
                Map.instance.DragTo(_eventData.worldPosition);
        }

        /// <summary>
        /// A moved object is dropped here; an object being placed waits for a tap to confirm.
        /// </summary>
        public void OnEndDrag(PointerEventData _eventData)
        {
            if (IsDragged && !Map.instance.IsPlacing)
                Map.instance.Drop();
        }

        /// <summary>
        /// Starts placing this object: a tap on it (or Map.Drop) places it where it stands and calls
        /// _onDrop, a cancel calls _onCancel.
        /// </summary>
        public void StartDrag(Action _onDrop, Action _onCancel)
        {
            Map.instance.BeginDrag(this, _onDrop, _onCancel);
        }
        #endregion

        #region effects
        public void SetPulse(bool _isOn)
        {
            if (_isOn)
                TweenScaleDisney.Begin(ScalingRoot.gameObject, 1f, baseScale, Vector3.one, new Vector3(1.06f, 0.94f, 1.06f), Vector3.one);
            else
                TweenScaleDisney.Stop(ScalingRoot.gameObject);
        }

        public void Pump()
        {
            TweenScaleMulti.Begin(ScalingRoot.gameObject, 0.3f, baseScale, Vector3.one, new Vector3(1.1f, 0.9f, 1.1f), Vector3.one);
        }
        #endregion
    }
}
