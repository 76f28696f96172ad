using System;
using UnityEngine;

// A zone of the map that the player unlocks to build in. ZoneBorder is its extent on the map.
public class Area : MonoBehaviour
{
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
