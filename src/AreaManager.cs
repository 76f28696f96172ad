using System.Collections.Generic;
using UnityEngine;

// All areas of the map, by index, with the unlocked ones in unlock order.
public class AreaManager : MonoBehaviour
{
	public static AreaManager instance;

	[SerializeField]
	private List<Area> areas = new List<Area>();

	// The areas as data names them, made as child objects (named after them) when the scene holds none.
	[SerializeField]
	private List<Area.Settings> areaSettings = new List<Area.Settings>();

	private readonly List<Area> unlocked = new List<Area>();
	private Area selected;

	public IEnumerable<Area> Areas
	{
		get { return areas; }
	}

	public List<Area> AreasUnlocked
	{
		get { return unlocked; }
	}

	public int UnlockedByDefaultCount
	{
		get { return areas.FindAll(a => a != null && a.UnlockedByDefault).Count; }
	}

	public Area Selected
	{
		get { return selected; }
	}

	public Area this[int _index]
	{
		get { return _index < 0 ? null : areas.Find(a => a != null && a.Index == _index); }
	}

	private void Awake()
	{
		instance = this;
		areas.RemoveAll(a => a == null);
		if (areas.Count == 0)
			areas.AddRange(GetComponentsInChildren<Area>(true));
		if (areas.Count == 0)
			foreach (Area.Settings settings in areaSettings)
				if (settings != null)
					areas.Add(Area.Create(settings, transform));
		for (int i = 0; i < areas.Count; i++)
		{
			if (areas[i] != null && areas[i].Index < 0)
				areas[i].Index = i;
		}
		// Each cell of the map's grid knows the area it lies in (-1 outside every area).
		var grid = Mimenia.SDK.Entities.Map.Grid;
		if (grid != null)
			foreach (Pathfinding.GraphNode node in grid.nodes)
			{
				Area area = FindArea((Vector3)node.position);
				node.area = area != null ? area.Index : -1;
			}
		Refresh();
	}

	private void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	// Shows every area as its flags now say.
	public void Apply()
	{
		foreach (Area area in areas)
		{
			if (area != null)
				area.Apply();
		}
		Refresh();
	}

	// Keeps the unlocked list in the order areas were unlocked in; defaults come first.
	public void Refresh()
	{
		unlocked.RemoveAll(a => a == null || !a.Unlocked);
		foreach (Area area in areas)
		{
			if (area != null && area.Unlocked && area.UnlockedByDefault && !unlocked.Contains(area))
				unlocked.Insert(0, area);
		}
		foreach (Area area in areas)
		{
			if (area != null && area.Unlocked && !unlocked.Contains(area))
				unlocked.Add(area);
		}
	}

	// Marks the area as the one the player picked on the map.
	public void Activate(int _index)
	{
		selected = this[_index];
	}

	public static Area GetArea(int _index)
	{
		return instance != null ? instance[_index] : null;
	}

	public static Area FindArea(Vector3 _position)
	{
		if (instance == null)
			return null;
		return instance.areas.Find(a => a != null && a.Contains(_position));
	}

	public static bool GetUnlocked(int _index)
	{
		Area area = GetArea(_index);
		return area != null && area.Unlocked;
	}
}
