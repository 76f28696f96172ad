using System;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.EventSystems;

// A zone of the map that the player unlocks to build in. ZoneBorder is its extent on the map. A tap on a
// locked area says what it needs or offers it for its price.
public class Area : MonoBehaviour, IPointerClickHandler, Mimenia.SDK.IClickable
{
	// An area as data describes it.
	[Serializable]
	public class Settings
	{
		public string Name = "Area";
		public int Index = -1;
		public int Level;
		public int BasicPrice;
		public int Population;
		public bool UnlockedByDefault;
		public bool IsClickable = true;
		public Bounds ZoneBorder = new Bounds(Vector3.zero, new Vector3(10f, 0f, 10f));
	}

	public static event Action<Area, bool> OnGlobalUnlocked;

	public event Action<bool> OnUnlocked;

	public int Index = -1;
	public int Level;
	public int BasicPrice;
	public int Population;
	public bool UnlockedByDefault;
	public bool IsClickable = true;

	[SerializeField]
	private Bounds zoneBorder = new Bounds(Vector3.zero, new Vector3(10f, 0f, 10f));

	// Shown while the area is locked (fog, fences, the price tag).
	[SerializeField]
	private GameObject lockedView;

	private bool unlocked;
	private bool applied;
	private bool appliedUnlocked;

	public bool Unlocked
	{
		get { return unlocked; }
	}

	public Bounds ZoneBorder
	{
		get { return zoneBorder; }
	}

	// A new area under _parent, with its settings before it wakes.
	public static Area Create(Settings _settings, Transform _parent)
	{
		var go = new GameObject(_settings.Name);
		go.SetActive(false);
		go.transform.SetParent(_parent, false);
		go.transform.position = _settings.ZoneBorder.center;
		Area area = go.AddComponent<Area>();
		area.Index = _settings.Index;
		area.Level = _settings.Level;
		area.BasicPrice = _settings.BasicPrice;
		area.Population = _settings.Population;
		area.UnlockedByDefault = _settings.UnlockedByDefault;
		area.IsClickable = _settings.IsClickable;
		area.zoneBorder = _settings.ZoneBorder;
		// The ground of the area takes the touches on it (GameCamera picks map objects by their colliders).
		var ground = go.AddComponent<BoxCollider>();
		ground.size = _settings.ZoneBorder.size;
		go.SetActive(true);
		return area;
	}

	public void OnTap()
	{
		OnPointerClick(null);
	}

	public void OnPointerClick(PointerEventData _eventData)
	{
		if (unlocked || !IsClickable)
			return;
		if (AreaManager.instance != null)
			AreaManager.instance.Activate(Index);
		if (GUIManager.Instance != null)
			GUIManager.Instance.OnAreaSelect(this);
	}

	public bool Contains(Vector3 _position)
	{
		Bounds b = zoneBorder;
		return _position.x >= b.min.x && _position.x <= b.max.x && _position.z >= b.min.z && _position.z <= b.max.z;
	}

	private void Awake()
	{
		unlocked = UnlockedByDefault;
		foreach (ZoneTag tag in GetComponentsInChildren<ZoneTag>(true))
			tag.Set(this);
		if (AreaManager.instance != null)
			AreaManager.instance.Refresh();
	}

	// _apply shows the change at once and raises the events; otherwise it waits for
	// AreaManager.Apply, as loading does.
	public void Set(bool _unlocked, bool _apply)
	{
		unlocked = _unlocked;
		if (_apply)
			Apply();
	}

	public void Apply()
	{
		if (lockedView != null)
			lockedView.SetActive(!unlocked);
		bool changed = !applied || appliedUnlocked != unlocked;
		applied = true;
		appliedUnlocked = unlocked;
		if (AreaManager.instance != null)
			AreaManager.instance.Refresh();
		if (!changed)
			return;
		if (OnUnlocked != null)
			OnUnlocked(unlocked);
		if (OnGlobalUnlocked != null)
			OnGlobalUnlocked(this, unlocked);
	}
}
