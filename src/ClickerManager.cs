using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;

// Owns the clicker areas of the map and the groups of pickups they spawn: which items each group
// drops, how many of a group may be out at once, and when an exhausted group comes back.
public class ClickerManager : MonoBehaviour
{
	public const string PoolName = "clickers";

	public static ClickerManager Instance;

	[Serializable]
	public class ClickerObjectInfo
	{
		// The pickup's own prefab, or anything else to use the manager's default prefab.
		public UnityEngine.Object Object;
		public int ItemId = -1;
		public int Count = 1;
	}

	[Serializable]
	public class PrefabGroup
	{
		public int Index;
		public int Limit = 5;
		// Seconds until a group that reached its limit may spawn again.
		public float AppearTime = 60f;
		public List<ClickerObjectInfo> Objects = new List<ClickerObjectInfo>();

		[NonSerialized]
		public int Usages;

		public IEnumerable<ClickerObjectInfo> Clickers
		{
			get { return Objects; }
		}

		public int AvailableCount
		{
			get { return Mathf.Max(0, Limit - Usages); }
		}
	}

	public GameObject DefaultObject;
	public GameObject PuffPrefab;
	public List<PrefabGroup> temps = new List<PrefabGroup>();
	public List<ClickerArea> Areas = new List<ClickerArea>();

	[SerializeField]
	private int lastId = -1;

	// Seconds until a tapped clicker of the map (an EntityClicker) has its drop again; a new one has it at once.
	public float ClickerRegrowTime = 60f;

	private readonly Dictionary<EntityClicker, float> regrowing = new Dictionary<EntityClicker, float>();
	private readonly HashSet<EntityClicker> known = new HashSet<EntityClicker>();

	private readonly HashSet<PrefabGroup> appearing = new HashSet<PrefabGroup>();

	private void Awake()
	{
		Instance = this;
		// Debris and pickups pay out their drop when collected.
		EntityCollectable.OnCollect -= ToolsDropper.Collect;
		EntityCollectable.OnCollect += ToolsDropper.Collect;
		if (Areas.Count == 0)
			Areas.AddRange(GetComponentsInChildren<ClickerArea>(true));
	}

	private void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	// The player's clickers grow their drop: a new one at once, a tapped one after ClickerRegrowTime.
	private void Update()
	{
		Player player = Player.Current;
		if (player == null || !player.Loaded || player.Entities == null)
			return;
		if (!areasStarted)
			StartAreas();
		List<EntityClicker> clickers = player.Entities.GetEntities<EntityClicker>();
		known.RemoveWhere(c => c == null || !clickers.Contains(c));
		foreach (EntityClicker gone in new List<EntityClicker>(regrowing.Keys))
			if (!clickers.Contains(gone))
				regrowing.Remove(gone);
		foreach (EntityClicker clicker in clickers)
		{
			if (clicker.IsActive || !clicker.IsAvailable)
			{
				regrowing.Remove(clicker);
				known.Add(clicker);
				continue;
			}
			float readyAt;
			if (!regrowing.TryGetValue(clicker, out readyAt))
			{
				readyAt = known.Add(clicker) ? Time.time : Time.time + ClickerRegrowTime;
				regrowing[clicker] = readyAt;
			}
			if (Time.time >= readyAt)
			{
				regrowing.Remove(clicker);
				clicker.IsActive = true;
			}
		}
	}

	private bool areasStarted;

	// Once the city is loaded the areas fill with pickups, spawned from the "clickers" pool of the default prefab.
	private void StartAreas()
	{
		areasStarted = true;
		SpawnPool pool;
		if (!PoolManager.Pools.TryGetValue(PoolName, out pool))
			pool = PoolManager.Pools.Create(PoolName);
		if (DefaultObject != null && !pool.prefabPools.ContainsKey(DefaultObject.name))
			pool.CreatePrefabPool(new PrefabPool(DefaultObject.transform));
		foreach (ClickerArea area in Areas)
			if (area != null)
				area.Activate();
	}

	public ClickerArea this[int _index]
	{
		get { return Areas.Find(a => a != null && a.Index == _index); }
	}

	public int GetNextId()
	{
		return ++lastId;
	}

	public T FindGroup<T>(int _index) where T : PrefabGroup
	{
		return temps.Find(g => g != null && g.Index == _index) as T;
	}

	// Indexes of the groups whose pickups drop the item.
	public int[] GetProducer(int _itemId)
	{
		List<int> result = new List<int>();
		foreach (PrefabGroup group in temps)
		{
			if (group != null && group.Objects.Exists(o => o.ItemId == _itemId))
				result.Add(group.Index);
		}
		return result.ToArray();
	}

	// A tap on a clicker entity pays out its drop; false when there is none or it does not fit.
	public bool DoClick(EntityClicker _clicker)
	{
		if (_clicker == null || !_clicker.IsAvailable || Player.Current == null)
			return false;
		Item[] drop = ToolsDropper.GetEntityDrop(_clicker.EntityData);
		if (drop == null || drop.Length == 0)
			return false;
		return Player.Current.Items.AddItems(drop, _clicker.ViewGameObject, StatisticTag.Bonus, ProcessMethod.Reject, DisplayType.Drop);
	}

	// Waits out the group's appear time, then lets it spawn again in every area that uses it.
	public IEnumerator ShowAppearTimer(PrefabGroup _group)
	{
		if (_group == null || appearing.Contains(_group))
			yield break;
		appearing.Add(_group);
		if (_group.AvailableCount <= 0)
			yield return new WaitForSeconds(_group.AppearTime);
		_group.Usages = 0;
		appearing.Remove(_group);
		foreach (ClickerArea area in Areas)
		{
			if (area != null && area.Groups.Exists(g => g != null && g.GroupIndex == _group.Index))
				area.Activate();
		}
	}
}
