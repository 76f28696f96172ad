/*
 * Spawns customer mobs up to a cap that grows with player level. After each load and level-up, one
 * coroutine filters the configured kinds by level, quests, blocking entities and required
 * entities. It then creates mobs one by one with short pauses, using forced kinds in place of the
 * random ones while any qualify. Each kind tracks its own mobs and leaves the candidate list once
 * its MaxCount is reached. A load or disabling destroys all tracked mobs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Road;
using Mimenia.SDK.Tasks;
using UnityEngine;

using Random = UnityEngine.Random;

public class CitizenSpawner : MonoBehaviour
{
	public static CitizenSpawner Instance;

	[Tooltip("Максимальное число мобов на карте")]
	public int MaxMobs = 10;

	[Tooltip("Через каждые N уровней увеличивать макс число мобов на один.")]
	public int IncreaseByOnePerLevels = 7;

	[SerializeField] private MobKind[] forcedMobs = new MobKind[0];

	[SerializeField] private MobKind[] mobs = new MobKind[0];

	private List<EntityBase> existing;

	private Coroutine loading;

	private bool isEnabled = true;

	public int MaxMobsFinal(Player _player)
	{
		// Integer division adds one per full step: MaxMobs 10, step 7 and level 15 give 12.
		return MaxMobs + _player.level / IncreaseByOnePerLevels;
	}

	public bool IsEnabled
	{
		get { return isEnabled; }
		set
		{
			if (isEnabled == value)
				return;
			isEnabled = value;

			// Disabling stops the spawn routine and destroys the tracked mobs; enabling starts a
			// new spawn for the active player.
			if (!isEnabled)
			{
				StopAllCoroutines();
				CleanupMobs();
			}
			else
				DoSpawn(Player.Active);
		}
	}

	[Serializable]
	class MobKind
	{
		[DatabaseEntryFilter("Customer")]
		[Tooltip("Тип моба")]
		public EntityData Entity;

		[Tooltip("Уровень игрока, необходимый чтобы данный тип мобов начал появляться")]
		public int Level = 1;
		[Tooltip("Квесты, которые необходимо завершить, чтобы данный тип мобов начал появляться")]
		public QuestData[] NeededCompletedQuests;
		[Tooltip("Квесты, которые должны быть активны для появления моба")]
		public QuestData[] NeededPlayingQuests;

		[Tooltip("Сущности, наличие которых запрещает появление данного моба")]
		public EntityData[] BlockEntities;

		[Tooltip("Максимальное число мобов данного типа на карте.")]
		public int MaxCount = 3;

		[Tooltip("Здания, которые игрок должен иметь на карте прежде чем данный тип мобов появится. Должны быть ВСЕ хотя бы по одному.")]
		public EntityData[] PlayerGot = new EntityData[0];
		[System.NonSerialized]
		public List<EntityBase> Existing;

	}

	private void Awake()
	{
		Instance = this;
		Player.OnAfterLoaded += (_player, _isFirstLoad) =>
		{
			// The tracking list is replaced on every load, sized for the level-based cap.
			existing = new List<EntityBase>(MaxMobsFinal(_player) + 1);
			DoSpawn(_player);
		};
		Player.OnLevelUp += DoSpawn;

		Player.OnBeforeLoad += (_player, _isFirstLoad) =>
		{
			CleanupMobs();
		};
	}

	private void CleanupMobs()
	{
		if (loading != null)
		{
			StopCoroutine(loading);
			loading = null;
		}

		foreach (MobKind kind in forcedMobs)
		{
			if (kind.Existing != null)
				kind.Existing.Clear();
		}
		foreach (MobKind kind in mobs)
		{
			if (kind.Existing != null)
				kind.Existing.Clear();
		}

		if (existing != null)
		{
			foreach (EntityBase used in existing)
			{
				if (used != null)
					used.Destroy(false);
			}
		}
	}

	private void CreateMob(IList<MobKind> _kinds, Player _player)
	{
		MobKind kind = _kinds.GetRandom();
		if (kind == null)
			return;

		if (kind.Existing != null && kind.Existing.Count >= kind.MaxCount)
			return;

		Vector3 pos = Vector3.zero;
		bool found = false;

		// About 65% of spawns try the pre-entrance spot of a random NPC that specifies an
		// entrance. Otherwise a spawn uses a random Path point, or a random border point of an
		// unlocked area when Path has no points.
		if (Random.value > 0.35f)
		{
			List<EntityBase> npcs = _player.Entities.GetEntities(EntityCategory.NPC);
			if (npcs.Count > 0)
			{
				ComponentMapObjectData map = npcs.GetRandom().GetData<ComponentMapObjectData>();
				if (map.Settings.SpecifyEntrance)
				{
					pos = map.Entity.ViewObjectPosition + map.Settings.PreEntrancePosition;
					found = true;
				}
			}
		}

		if (!found)
		{
			if (Path.Instance.Points.Count > 0)
				pos = Path.Instance.Points.Values.ToArray().GetRandom().PointToWorld3D;
			else
				pos = AreaManager.instance.AreasUnlocked.GetRandom().ZoneBorder.GetRandomPoint();
		}

		EntityBase mob = EntityBase.Create(kind.Entity, pos, null, _player.Entities);
		existing.Add(mob);
		if (kind.Existing == null)
			kind.Existing = new List<EntityBase>(kind.MaxCount);
		kind.Existing.Add(mob);

		// Removing a full kind changes the list passed in, so later iterations of MobSpawnRoutine
		// stop choosing it; once the forced list empties, the random list takes over.
		if (kind.Existing.Count >= kind.MaxCount)
			_kinds.Remove(kind);
	}

	private void DoSpawn(Player _player)
	{
		// A disabled spawner spawns nothing; enabling it spawns again.
		if (!isEnabled)
			return;
		// Restarting rather than stacking keeps one spawn routine alive.
		if (loading != null)
			StopCoroutine(loading);

		loading = StartCoroutine(MobSpawnRoutine(_player));
	}

	private IEnumerator MobSpawnRoutine(Player _player)
	{
		// The two filters run one second apart, with another second before the first spawn.
		List<MobKind> forcedKinds = FilterMobs(_player, forcedMobs);

		yield return new WaitForSeconds(1f);

		List<MobKind> randomKinds = FilterMobs(_player, mobs);

		yield return new WaitForSeconds(1f);

        // Attempts equal the cap minus current customer citizens: a cap of 12 with 9 customers
        // gives three attempts. An attempt may create nothing if the chosen kind is full or no
        // kind qualifies.
        for (int i = MaxMobsFinal(_player) - 1 - _player.Entities.GetEntities<EntityCitizen>(EntityCategory.Customer).Count; i >= 0; i--)
        {
            CreateMob(forcedKinds.Count > 0 ? forcedKinds : randomKinds, _player);
            yield return new WaitForSeconds(Random.Range(1f, 4f));
        }

		loading = null;
	}

	private static List<MobKind> FilterMobs(Player _player, MobKind[] _list)
	{
		List< MobKind> mobList = new List<MobKind>(_list.Length);

		foreach (MobKind kind in _list)
		{
			if (_player.level < kind.Level)
				continue;

			bool complete = true;
			foreach (QuestData quest in kind.NeededCompletedQuests)
			{
				if (!_player.Quests.IsComplete(quest))
				{
					complete = false;
					break;
				}
			}
			if (!complete)
				continue;

			// With no playing quests listed this condition holds; otherwise any one playing quest
			// is enough.
			bool playing = kind.NeededPlayingQuests.Length == 0;
			foreach (QuestData quest in kind.NeededPlayingQuests)
			{
				if (_player.Quests.IsPlaying(quest))
				{
					playing = true;
					break;
				}
			}
			if (!playing)
				continue;

			bool block = false;

			foreach (EntityData blocker in kind.BlockEntities)
			{
				if (_player.Entities.GetEntities(blocker).Count != 0)
				{
					block = true;
					break;
				}
			}
			if (block)
				continue;


			bool good = true;
			foreach (EntityData entity in kind.PlayerGot)
			{
				if (_player.Entities.GetEntities(entity).Count == 0)
					good = false;
				if (!good)
					break;
			}
			// A kind whose entity already exists for the player is excluded, whatever the other
			// checks say.
			if (_player.Entities.GetEntities(kind.Entity).Count != 0)
				continue;

			if (good)
				mobList.Add(kind);
		}

		return mobList;
	}
}
