/*
 * Keeps a level-capped set of pooled cars driving to the road point nearest a randomly chosen
 * visible target, then on to OutPoint. After each player load it despawns its cars and staggers
 * UnitsOnStart cars onto random road points. It then runs one respawn coroutine that adds a car
 * every 20 to 50 seconds until the cap is met. A stopped car is despawned through OnStop, which
 * restarts that coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Rendering.Structs;
using Mimenia.SDK.Road;
using Mimenia.SDK.Serialization;
using Mimenia.SDK.Storing;
using Pathfinding;
using UnityEngine;

using Random = UnityEngine.Random;

public class CarSpawner : MonoBehaviour
{
	public static CarSpawner Instance;

	public int UnitsOnStart = 2;

	[SerializeField]
	private CarLevelSettings[] Settings;

	public TownUnit[] Cars = new TownUnit[0];

	public EntityCategory[] PossibleTargets = new EntityCategory[0];

	[NonSerialized]
	public List<Unit> Existing;

	[VectorPositioner]
	public Vector3 InPoint;

	[VectorPositioner]
	public Vector3 OutPoint;

	private Coroutine routine;

	private bool isEnabled = true;

	public int CommonCount
	{
		// Cars counted against the cap; one extra slot is taken while the player's
		// DeliveryRepaired quest flag is set.
		get { return Existing.Count + (Player.Current.Quests.DeliveryRepaired ? 1 : 0); }
	}

	public int CurrentCount
	{
		get
		{
			// Returns MaxUnits of the last Settings entry, in array order, whose Level the player
			// has reached, or 1 if none. With {Level 1: 2, Level 5: 4}, level 7 gives 4 and level
			// 3 gives 2.
			for (int i = Settings.Length - 1; i >= 0; i--)
			{
				if (Player.Current.level >= Settings[i].Level)
					return Settings[i].MaxUnits;
			}
			return 1;
		}
	}

	/// <summary>
	/// Все базы машинок на карте
	/// </summary>
	[NonSerialized]
	public List<EntityView> Targets = new List<EntityView>();

	public bool IsEnabled
	{
		get { return isEnabled; }
		set
		{
			if (isEnabled == value)
				return;
			isEnabled = value;

			if (!isEnabled)
				Clear();
			else
			{
				StartCoroutine(InitCarSpawn());
				Respawn();
			}
		}
	}

	private void Awake()
	{
		Instance = this;
		Existing = new List<Unit>(CurrentCount);

		EntityBase.OnEntityVisibility += OnVisible;

		Player.OnBeforeLoad += (_player, _isFirstLoad) => Targets.Clear();
		Player.OnAfterLoaded += OnLoad;
		Player.OnLevelUp += OnLevelUp;
	}

	private void OnLevelUp(Player _player)
	{
		// Only the list capacity follows the new cap; the cars already tracked stay in it.
		Existing.Capacity = Math.Max(Existing.Count, CurrentCount);
	}

	private void OnVisible(EntityView _entityView, bool _visible)
	{
		if (PossibleTargets.IndexOf(_entityView.Entity.EntityData.Category) < 0)
			return;

		if (_visible)
			Targets.Add(_entityView);
		else 
			Targets.Remove(_entityView);
	}

	private void Clear()
	{
		// StopAllCoroutines also ends Respawner, so routine is reset to let Respawn start a new
		// one.
		StopAllCoroutines();
		routine = null;
		for (int i = Existing.Count - 1; i >= 0; i--)
			Despawn(Existing[i]);
		Existing.Clear();
	}

	private void OnLoad(Player _player, bool _isFirstLoad)
	{
		Clear();
		StartCoroutine(InitCarSpawn());
		Respawn();
	}

	IEnumerator InitCarSpawn()
	{
		RoadPoint[] points = TheRoad.Instance.Points.Values.ToArray();
		yield return new WaitForSeconds(1f);
		for (int i = UnitsOnStart - 1; i >= 0; i--)
		{
			SpawnUnit(points.GetRandom().PointToWorld3D);
			yield return new WaitForSeconds(2f);
		}
	}

	[Serializable]
	class CarLevelSettings
	{
		public int Level;
		public int MaxUnits;
	}

	private TownUnit GetRandomPrefab()
	{
		return Cars.GetRandom();
	}

	private void Respawn()
	{
		// Keeps at most one Respawner running; Unity cannot start a coroutine on an inactive
		// object.
		if (routine == null && gameObject != null && gameObject.activeInHierarchy)
			routine = StartCoroutine(Respawner());
	}

	void SpawnUnit(Vector3? _position = null)
	{
		if (CommonCount >= CurrentCount)
			return;

		EntityView target = Targets.GetRandom();
		if (target == null)
			return;
		
		TownUnit prefab = GetRandomPrefab();
		if (prefab != null)
		{
			TownUnit unit = Spawn(prefab);
			Existing.Add(unit);
			unit.OnStop += OnStop;
			unit.transform.position = _position ?? InPoint;

			GridGraph graph = AstarPath.active.astarData.gridGraph;

			// The target position is snapped to its nearest grid-graph node, then to the nearest
			// road point, which becomes the first waypoint.
			Vector3 roadPoint = TheRoad.GetNearestRoadPoint(graph.GetNearest(target.Transform.position).node);

			unit.Move(new Vector3[] { roadPoint, OutPoint });
		}
	}

	IEnumerator Respawner()
	{
		yield return new WaitForSeconds(1f);

		while (true)
		{
			SpawnUnit();

			// Once the cap is met the loop ends and clears routine, so a later OnStop can restart
			// it.
			if(CommonCount >= CurrentCount)
			{
				routine = null;
				yield break;
			}

			yield return new WaitForSeconds(Random.Range(20f, 50f));
		}
	}

	private void OnStop(Unit _townUnit)
	{
		// Unity's overloaded equality is true here after the spawner has been destroyed.
		if (this == null)
			return;
		Despawn(_townUnit);
		Existing.Remove(_townUnit);
		if(_townUnit != null)
			Respawn();
	}

	private TownUnit Spawn(TownUnit _prefab)
	{
		SpawnPool pool;
		if (!PoolManager.Pools.TryGetValue("Mobs", out pool))
			pool = PoolManager.Pools.Create("Mobs");

		PrefabPool prefabPool;
		// Prefab pools in the shared Mobs pool are keyed by prefab name and made on first use with
		// one preloaded instance.
		if (!pool.prefabPools.TryGetValue(_prefab.name, out prefabPool))
		{
			prefabPool = new PrefabPool(_prefab.transform);
			prefabPool.preloadAmount = 1;
			pool.CreatePrefabPool(prefabPool);
		}

		Transform instance = prefabPool.SpawnInstance(Vector3.zero, Quaternion.identity);
		TownUnit unit = instance.GetComponent<TownUnit>();

		unit.InitManual();
		return unit;
	}

	private void Despawn(Unit _instance)
	{
		// The handler is removed before the instance returns to the pool, so a reused instance
		// does not report to this spawner twice.
		_instance.OnStop -= OnStop;

		if (PoolManager.Pools.ContainsKey("Mobs"))
			PoolManager.Pools["Mobs"].Despawn(_instance.transform);
		else
			Destroy(_instance.gameObject);
	}
}
