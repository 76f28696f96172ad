using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

// The town camera: it looks down at a point of the ground from a fixed angle, pans, zooms, shows
// and follows objects, and turns touches on the map into clicks and drags of map objects.
// While something holds an Allow, only what it allows may be done: Allow(owner, Restrictions.None,
// entities, ui) leaves just those entities and UI objects usable, with the targets of the running
// tutorials.
public class GameCamera : MonoBehaviour
{
	[Flags]
	public enum Restrictions
	{
		None = 0,
		UI = 1,
		Zoom = 2,
		Move = 4,
		Click = 8,
		Everything = UI | Zoom | Move | Click
	}

	// Derived from a restricted UI: the hardware keys are blocked while a tutorial holds the screen.
	public enum Restriction
	{
		ForciblyBlockKeys = 32
	}

	public enum ZoomLevel
	{
		Default,
		Normal,
		Level1,
		Z1,
		global,
		Swipe,
		SmallPlus
	}

	public delegate void ShowEventHandler();

	public delegate bool BoolEventHandler();

	// The restricted bits of Restrictions, RestricionsEntities and Restriction in one mask; each
	// enum has its own bits, so the mask combines with any of them.
	public struct RestrictionMask
	{
		private readonly int bits;

		public RestrictionMask(int _bits)
		{
			bits = _bits;
		}

		public static int operator &(RestrictionMask _mask, Restrictions _flags)
		{
			return _mask.bits & (int)_flags;
		}

		public static int operator &(RestrictionMask _mask, Restriction _flags)
		{
			return _mask.bits & (int)_flags;
		}

		public static int operator &(RestrictionMask _mask, RestricionsEntities _flags)
		{
			return _mask.bits & (int)_flags;
		}

		public static explicit operator int(RestrictionMask _mask)
		{
			return _mask.bits;
		}
	}

	private class Permission
	{
		public Restrictions Allowed;
		public IEnumerable<EntityBase> Entities;
		public IEnumerable<GameObject> UI;
	}

	public static GameCamera instance;

	public static event Action<Transform> OnClick;
	public static event Action OnScrollBegin;

	public event Action<Transform> OnDragStart;
	public event Action onDragEnd;
	public event BoolEventHandler onDragCellProgress;
	public event Action preClick;

	// Permissions by owner, in the order they were given.
	private static readonly List<KeyValuePair<object, Permission>> permissions = new List<KeyValuePair<object, Permission>>();
	private static int restricted;
	private static readonly HashSet<EntityBase> allowedEntities = new HashSet<EntityBase>();
	private static readonly List<GameObject> allowedUI = new List<GameObject>();

	public Vector3 ViewAngles = new Vector3(45f, 45f, 0f);
	public float Distance = 50f;
	public float MinZoom = 3f;
	public float MaxZoom = 16f;
	public float ShowTime = 0.5f;
	public float ZoomTime = 0.3f;
	// Size of the box taken around a map object that has no collider, for clicks.
	public Vector3 PickSize = Vector3.one;
	// Orthographic sizes by ZoomLevel.
	public float[] ZoomLevels = { 8f, 8f, 5f, 4f, 14f, 6f, 7f };
	// The ground point the camera looks at when the scene starts (the scene's placing of the camera).
	public Vector3 StartLookAt;

	private Camera cam;
	private Vector3 lookAt;
	private Transform followed;

	private bool showing;
	private Vector3 showFrom;
	private Vector3 showTo;
	private float showStart;
	private ShowEventHandler onShown;

	private bool zooming;
	private float zoomFrom;
	private float zoomTo;
	private float zoomStart;

	private GameObject dragged;
	private Vector3 draggedCell;
	private bool scrolling;

	public static Camera CameraActive
	{
		get { return instance != null ? instance.camera : Camera.main; }
	}

	public Camera camera
	{
		get
		{
			if (cam == null)
				cam = GetComponent<Camera>() ?? GetComponentInChildren<Camera>() ?? Camera.main;
			return cam;
		}
	}

	public float zoom
	{
		get { return camera != null ? camera.orthographicSize : 0f; }
	}

	private void Awake()
	{
		instance = this;
		TutorialBase.OnGlobalStopEvent += OnTutorialStop;
		if (camera != null)
		{
			camera.orthographic = true;
			camera.transform.rotation = Quaternion.Euler(ViewAngles);
			lookAt = StartLookAt != Vector3.zero ? StartLookAt : GroundPoint(camera.transform.position, camera.transform.forward);
			Place();
		}
	}

	private void OnDestroy()
	{
		TutorialBase.OnGlobalStopEvent -= OnTutorialStop;
		if (instance == this)
			instance = null;
	}

	// A cutscene's targets lock the input only while it plays.
	private static void OnTutorialStop(TutorialBase _tutorial)
	{
		UpdateRestrictions();
	}

	private void LateUpdate()
	{
		if (showing)
		{
			float t = ShowTime > 0f ? Mathf.Clamp01((Time.time - showStart) / ShowTime) : 1f;
			lookAt = Vector3.Lerp(showFrom, showTo, Easing.easeInOutSine(0f, 1f, t));
			if (t >= 1f)
			{
				showing = false;
				ShowEventHandler handler = onShown;
				onShown = null;
				if (handler != null)
					handler();
			}
		}
		else if (followed != null)
		{
			lookAt = new Vector3(followed.position.x, 0f, followed.position.z);
		}

		if (zooming && camera != null)
		{
			float t = ZoomTime > 0f ? Mathf.Clamp01((Time.time - zoomStart) / ZoomTime) : 1f;
			camera.orthographicSize = Mathf.Lerp(zoomFrom, zoomTo, t);
			zooming = t < 1f;
		}
		Place();
	}

	private void Place()
	{
		if (camera == null)
			return;
		camera.transform.position = lookAt - camera.transform.forward * Distance;
	}

	// ---- zoom ----

	public float GetZoomValue(ZoomLevel _level)
	{
		int i = (int)_level;
		return i < ZoomLevels.Length ? ZoomLevels[i] : ZoomLevels[0];
	}

	public void Zoom(ZoomLevel _level)
	{
		Zoom(GetZoomValue(_level));
	}

	public void Zoom(float _size)
	{
		if (camera == null)
			return;
		zoomFrom = camera.orthographicSize;
		zoomTo = Mathf.Clamp(_size, MinZoom, MaxZoom);
		zoomStart = Time.time;
		zooming = true;
	}

	public void ForceSetZoom(float _size)
	{
		zooming = false;
		if (camera != null)
			camera.orthographicSize = Mathf.Clamp(_size, MinZoom, MaxZoom);
	}

	// ---- moving ----

	public void Show(Vector3 _position, ShowEventHandler _onShown = null)
	{
		followed = null;
		// A show cut short still reports, so its caller's chain goes on.
		ShowEventHandler previous = onShown;
		onShown = _onShown;
		showFrom = lookAt;
		showTo = new Vector3(_position.x, 0f, _position.z);
		showStart = Time.time;
		showing = true;
		if (previous != null)
			previous();
	}

	// _zoomIn also brings the zoom to the default level, so the object is large enough to find.
	public void ShowObject(Transform _target, ShowEventHandler _onShown = null, bool _zoomIn = false)
	{
		if (_target == null)
		{
			if (_onShown != null)
				_onShown();
			return;
		}
		Show(_target.position, _onShown);
		if (_zoomIn && zoom > GetZoomValue(ZoomLevel.Default))
			Zoom(ZoomLevel.Default);
	}

	public void Follow(Transform _target)
	{
		showing = false;
		followed = _target;
	}

	public void StopFollow()
	{
		followed = null;
	}

	// The item nearest to the point the camera looks at.
	public T FindNearest<T>(List<T> _list) where T : class
	{
		T best = null;
		float bestDistance = float.MaxValue;
		if (_list == null)
			return null;
		foreach (T item in _list)
		{
			Vector3? position = PositionOf(item);
			if (!position.HasValue)
				continue;
			Vector3 d = position.Value - lookAt;
			d.y = 0f;
			if (d.sqrMagnitude < bestDistance)
			{
				bestDistance = d.sqrMagnitude;
				best = item;
			}
		}
		return best;
	}

	private static Vector3? PositionOf(object _item)
	{
		if (_item is EntityBase)
			return ((EntityBase)_item).ViewObjectWorldPosition;
		if (_item is GameObject && (GameObject)_item != null)
			return ((GameObject)_item).transform.position;
		if (_item is Component && (Component)_item != null)
			return ((Component)_item).transform.position;
		return null;
	}

	// ---- screen and ground ----

	public Vector3 ScreenPointToNavCoord()
	{
		return ScreenPointToNavCoord(Input.mousePosition, camera);
	}

	// The point of the ground (y = 0) under the screen point.
	public Vector3 ScreenPointToNavCoord(Vector2 _screenPoint, Camera _camera)
	{
		if (_camera == null)
			_camera = camera;
		if (_camera == null)
			return lookAt;
		Ray ray = _camera.ScreenPointToRay(_screenPoint);
		return GroundPoint(ray.origin, ray.direction);
	}

	private Vector3 GroundPoint(Vector3 _origin, Vector3 _direction)
	{
		float distance;
		Plane ground = new Plane(Vector3.up, Vector3.zero);
		if (ground.Raycast(new Ray(_origin, _direction), out distance))
			return new Ray(_origin, _direction).GetPoint(distance);
		return new Vector3(_origin.x, 0f, _origin.z);
	}

	public GameObject[] GetScreenPointObjects()
	{
		return GetScreenPointObjects(Input.mousePosition);
	}

	// The map objects under the screen point; an object inside another one that is hit too comes
	// before it, then the one standing nearest the point on the screen, then the one taking the least
	// of the screen (the picking boxes are coarse: a citizen by a house, a house in a large area's box
	// or a stone on a square is what the touch aims at), then the nearest.
	public GameObject[] GetScreenPointObjects(Vector2 _screenPoint)
	{
		List<GameObject> hits = new List<GameObject>();
		Dictionary<GameObject, Rect> rects = new Dictionary<GameObject, Rect>();
		if (camera == null)
			return hits.ToArray();
		foreach (GameObject candidate in Candidates())
		{
			Rect rect = ScreenRect(Pick(candidate));
			if (rect.Contains(_screenPoint))
			{
				hits.Add(candidate);
				rects[candidate] = rect;
			}
		}
		Vector3 forward = camera.transform.forward;
		Vector3 eye = camera.transform.position;
		hits.Sort((a, b) =>
		{
			if (IsInside(a.transform, b.transform))
				return -1;
			if (IsInside(b.transform, a.transform))
				return 1;
			int byAim = ((Vector2)camera.WorldToScreenPoint(a.transform.position) - _screenPoint).sqrMagnitude
				.CompareTo(((Vector2)camera.WorldToScreenPoint(b.transform.position) - _screenPoint).sqrMagnitude);
			if (byAim != 0)
				return byAim;
			int bySize = (rects[a].width * rects[a].height).CompareTo(rects[b].width * rects[b].height);
			if (bySize != 0)
				return bySize;
			return Vector3.Dot(Pick(a).center - eye, forward).CompareTo(Vector3.Dot(Pick(b).center - eye, forward));
		});
		return hits.ToArray();
	}

	// A map object is what the game reacts to: something clickable, a map object, an entity view,
	// a unit or a vehicle; a collider with none of them above it counts by itself.
	private static bool IsMapObject(GameObject _object)
	{
		foreach (Component c in _object.GetComponents<Component>())
		{
			if (c is IClickable || c is MapObject || c is EntityView || c is Unit || c is Vehicle)
				return true;
		}
		return false;
	}

	private static GameObject MapObjectOf(Transform _transform)
	{
		for (Transform t = _transform; t != null; t = t.parent)
		{
			if (IsMapObject(t.gameObject))
				return t.gameObject;
		}
		return _transform.gameObject;
	}

	private static IEnumerable<GameObject> Candidates()
	{
		HashSet<GameObject> found = new HashSet<GameObject>();
		foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (behaviour != null && behaviour.isActiveAndEnabled && IsMapObject(behaviour.gameObject))
				found.Add(behaviour.gameObject);
		}
		foreach (Collider collider in Object.FindObjectsOfType<Collider>())
		{
			if (collider != null && collider.enabled && collider.gameObject.activeInHierarchy)
				found.Add(MapObjectOf(collider.transform));
		}
		foreach (GameObject go in found)
		{
			// Objects on a canvas are screen UI, not the map.
			if (go.GetComponentInParent<Canvas>() == null)
				yield return go;
		}
	}

	private Bounds Pick(GameObject _object)
	{
		bool any = false;
		Bounds bounds = new Bounds(_object.transform.position, Vector3.zero);
		foreach (Collider collider in _object.GetComponentsInChildren<Collider>())
		{
			if (!collider.enabled)
				continue;
			if (any)
				bounds.Encapsulate(collider.bounds);
			else
				bounds = collider.bounds;
			any = true;
		}
		if (!any)
		{
			MapObject map = _object.GetComponent<MapObject>();
			if (map != null && map.BoundingBox.size != Vector3.zero)
				return map.BoundingBox;
			bounds = new Bounds(_object.transform.position, PickSize);
		}
		return bounds;
	}

	private Rect ScreenRect(Bounds _bounds)
	{
		Vector3 min = _bounds.min;
		Vector3 max = _bounds.max;
		Vector2 low = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 high = new Vector2(float.MinValue, float.MinValue);
		for (int i = 0; i < 8; i++)
		{
			Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
			Vector3 p = camera.WorldToScreenPoint(corner);
			low = Vector2.Min(low, p);
			high = Vector2.Max(high, p);
		}
		// A flat or tiny object still takes a touch on the pixel around it.
		return Rect.MinMaxRect(low.x - 1f, low.y - 1f, high.x + 1f, high.y + 1f);
	}

	private static bool IsInside(Transform _child, Transform _parent)
	{
		for (Transform t = _child.parent; t != null; t = t.parent)
		{
			if (t == _parent)
				return true;
		}
		return false;
	}

	// ---- touches ----

	// A touch on the map at the screen point: the nearest map object there that the restrictions
	// allow is clicked. The object reacts (a clickable is tapped, a map object or an entity view
	// selects its entity), then OnClick reports it (null when the touch found nothing), so that a
	// listener finds the window the tap opened.
	public GameObject Click(Vector2 _screenPoint)
	{
		if (preClick != null)
			preClick();

		GameObject target = null;
		bool blocked = false;
		foreach (GameObject hit in GetScreenPointObjects(_screenPoint))
		{
			if (IsClickAllowed(hit))
			{
				target = hit;
				break;
			}
			blocked = true;
		}
		if (target == null && blocked)
			return null;

		if (target != null)
		{
			IClickable clickable = target.GetComponent<IClickable>();
			ComponentMapObjectData data = MapDataOf(target);
			if (clickable != null)
				clickable.OnTap();
			else if (data != null)
				data.OnObjectSelect();
		}
		if (OnClick != null)
			OnClick(target != null ? target.transform : null);
		return target;
	}

	private static ComponentMapObjectData MapDataOf(GameObject _object)
	{
		MapObject map = _object.GetComponent<MapObject>();
		if (map != null && map.data != null)
			return map.data;
		EntityView view = _object.GetComponent<EntityView>();
		return view != null && view.Entity != null ? view.Entity.GetData<ComponentMapObjectData>() : null;
	}

	// A drag that starts on a draggable map object moves that object on the map (Map's drag, with
	// its free-space check on the drop), reporting its start, every ground cell it enters and its
	// end; a building being placed follows any drag until it is put down; any other drag scrolls
	// the map.
	public void BeginDrag(Vector2 _screenPoint)
	{
		dragged = null;
		scrolling = false;
		Map map = Map.instance;
		if (map.CurrenltyDragged != null && map.IsPlacing)
			dragged = map.CurrenltyDragged.gameObject;
		else
			foreach (GameObject hit in GetScreenPointObjects(_screenPoint))
			{
				MapObject mapObject = hit.GetComponent<MapObject>();
				if (mapObject != null && mapObject.CanDrag && IsClickAllowed(hit))
				{
					if (map.BeginDrag(mapObject))
						dragged = hit;
					break;
				}
			}
		if (dragged != null)
		{
			followed = null;
			draggedCell = Cell(ScreenPointToNavCoord(_screenPoint, camera));
			if (OnDragStart != null)
				OnDragStart(dragged.transform);
			return;
		}
		if ((restricted & (int)Restrictions.Move) != 0)
			return;
		scrolling = true;
		followed = null;
		showing = false;
		if (OnScrollBegin != null)
			OnScrollBegin();
	}

	public void Drag(Vector2 _screenPoint, Vector2 _delta)
	{
		if (dragged != null)
		{
			Map.instance.DragTo(ScreenPointToNavCoord(_screenPoint, camera));
			Vector3 cell = Cell(ScreenPointToNavCoord(_screenPoint, camera));
			if (cell != draggedCell)
			{
				draggedCell = cell;
				if (onDragCellProgress != null)
					onDragCellProgress();
			}
			return;
		}
		if (!scrolling || camera == null)
			return;
		Vector3 from = ScreenPointToNavCoord(_screenPoint - _delta, camera);
		Vector3 to = ScreenPointToNavCoord(_screenPoint, camera);
		lookAt -= to - from;
		Place();
	}

	// The end is reported while the object still stands where the finger left it (a building let
	// go over the storage offers to store it), then the map puts it down: on taken cells a moved
	// object goes back and one being placed stays in the placing.
	public void EndDrag(Vector2 _screenPoint)
	{
		bool wasDragging = dragged != null || scrolling;
		bool drop = dragged != null;
		dragged = null;
		scrolling = false;
		if (wasDragging && onDragEnd != null)
			onDragEnd();
		if (drop)
			Map.instance.Drop();
	}

	private static Vector3 Cell(Vector3 _position)
	{
		return new Vector3(Mathf.Round(_position.x), 0f, Mathf.Round(_position.z));
	}

	// ---- restrictions ----

	public static void Allow(object _owner, Restrictions _allowed, IEnumerable<EntityBase> _entities = null, params GameObject[] _ui)
	{
		Allow(_owner, _allowed, _entities, (IEnumerable<GameObject>)_ui);
	}

	// The collections are kept, not copied: after changing them, UpdateRestrictions applies the
	// change.
	public static void Allow(object _owner, Restrictions _allowed, IEnumerable<EntityBase> _entities, IEnumerable<GameObject> _ui)
	{
		if (_owner == null)
			return;
		permissions.RemoveAll(p => ReferenceEquals(p.Key, _owner));
		permissions.Add(new KeyValuePair<object, Permission>(_owner, new Permission { Allowed = _allowed, Entities = _entities, UI = _ui }));
		UpdateRestrictions();
	}

	public static void Disallow(object _owner)
	{
		if (permissions.RemoveAll(p => ReferenceEquals(p.Key, _owner)) > 0)
			UpdateRestrictions();
	}

	public static void UpdateRestrictions()
	{
		restricted = 0;
		allowedEntities.Clear();
		allowedUI.Clear();
		permissions.RemoveAll(p => p.Key is Object && (Object)p.Key == null);
		Restrictions allowed = Restrictions.None;
		foreach (KeyValuePair<object, Permission> pair in permissions)
		{
			Permission p = pair.Value;
			restricted |= (int)(Restrictions.Everything & ~p.Allowed);
			allowed |= p.Allowed;
			if (p.Entities != null)
				foreach (EntityBase entity in p.Entities)
					if (entity != null)
						allowedEntities.Add(entity);
			if (p.UI != null)
				foreach (GameObject ui in p.UI)
					if (ui != null)
						allowedUI.Add(ui);
		}
		// What a running tutorial points at stays usable under any lock; while a cutscene has
		// targets, only they (and what the permissions allow) take input.
		foreach (TutorialBase tutorial in Object.FindObjectsOfType<TutorialBase>())
		{
			if (tutorial == null || !tutorial.IsPlaying)
				continue;
			QuestActions quest = tutorial as QuestActions;
			if ((quest == null || quest.IsCutscene) && (tutorial.Targets.Count > 0 || tutorial.UITargets.Count > 0))
				restricted |= (int)(Restrictions.Everything & ~allowed);
			foreach (EntityBase entity in tutorial.Targets)
				if (entity != null)
					allowedEntities.Add(entity);
			foreach (GameObject ui in tutorial.UITargets)
				if (ui != null)
					allowedUI.Add(ui);
		}
		if ((restricted & (int)Restrictions.UI) != 0)
			restricted |= (int)RestricionsEntities.OpenWindow | (int)Restriction.ForciblyBlockKeys;
	}

	public static RestrictionMask GetRestrictions()
	{
		return new RestrictionMask(restricted);
	}

	// True when the object is not one of the allowed UI objects nor inside one.
	public static bool CheckUINoChild(GameObject _object)
	{
		if (_object == null)
			return true;
		foreach (GameObject ui in allowedUI)
		{
			if (ui == _object || IsInside(_object.transform, ui.transform))
				return false;
		}
		return true;
	}

	// Whether the UI object may be used now.
	public static bool IsUIAllowed(GameObject _object)
	{
		return (restricted & (int)Restrictions.UI) == 0 || !CheckUINoChild(_object);
	}

	private static bool IsClickAllowed(GameObject _object)
	{
		if ((restricted & (int)Restrictions.Click) == 0)
			return true;
		if (!CheckUINoChild(_object))
			return true;
		for (Transform t = _object.transform; t != null; t = t.parent)
		{
			EntityView view = t.GetComponent<EntityView>();
			if (view != null && view.Entity != null && allowedEntities.Contains(view.Entity))
				return true;
		}
		return false;
	}
}
