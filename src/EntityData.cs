using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using UnityEngine;

/// <summary>
/// Building definition: its behaviour class, view prefab, components with their settings, and
/// the shop packs that say from which level and how many of it may be built.
/// </summary>
[Serializable]
public class EntityData : DatabaseEntry
{
	public delegate void CanBuyHandler(EntityData _data, ref bool _canBuy, ref string _message);

	/// <summary>
	/// Asked on every CanBuy; a handler refuses by clearing the flag and names the reason as a
	/// locale key.
	/// </summary>
	public static event CanBuyHandler OnCanBuy;

	[Flags]
	public enum CanBuyResult
	{
		Success = 0,
		OK = Success,
		FailPoplulationLimit = 1,
		FailLimitReached = 2,
		FailCustom = 4,
		FailInsufficientLevel = 8
	}

	public struct CanBuyInfo
	{
		public CanBuyResult Type;
		// Comma-separated locale keys of the reasons.
		public string Message;

		public CanBuyInfo(CanBuyResult _type, string _message)
		{
			Type = _type;
			Message = _message;
		}

		public static implicit operator CanBuyResult(CanBuyInfo _info)
		{
			return _info.Type;
		}
	}

	public EntityCategory Category;
	public GameObject prefab;
	public TypeSerialized Behaviour = new TypeSerialized();
	public EntityData Parent;
	// Sold buildings give back this share of their price.
	public float SellFactor = 0.5f;
	// Sorted by level.
	public EntityBuildData[] shopPacks = new EntityBuildData[0];
	public List<ScriptableObject> Components = new List<ScriptableObject>();
	public List<ScriptableObject> Settings = new List<ScriptableObject>();
	// The scripts the blank model of an entity type without art carries besides what its components need
	// (a citizen's walker and its look, ...).
	public List<TypeSerialized> ViewComponents = new List<TypeSerialized>();

	public Type GetBehaviour()
	{
		Type type = Behaviour;
		if (type != null)
			return type;
		EntityDatabase database = EntityDatabase.instance;
		if (database == null)
			return null;
		EntityDatabase.CategorySettings category = database.GetSettings(Category);
		if (category != null && (Type)category.CustomBehaviour != null)
			return category.CustomBehaviour;
		return database.DefaultBehaviour;
	}

	// Its own components, then its category's, then those its behaviour requires. A component named here is
	// the database's shared asset of that type (the one the entities controller updates), whatever copy the
	// data holds.
	public override List<ScriptableObject> ComponentList()
	{
		List<ScriptableObject> list = new List<ScriptableObject>();
		EntityDatabase database = EntityDatabase.instance;
		foreach (ScriptableObject component in Components)
			AddShared(list, component, database);
		if (database != null)
		{
			EntityDatabase.CategorySettings category = database.GetSettings(Category);
			if (category != null)
				foreach (ScriptableObject component in category.Components)
					AddShared(list, component, database);
			EntityDatabase.CategorySettings.CheckRequiredComponents(GetBehaviour(), list);
		}
		return list;
	}

	private static void AddShared(List<ScriptableObject> _list, ScriptableObject _component, EntityDatabase _database)
	{
		if (_component == null)
			return;
		if (_database != null)
			_component = _database.Components.RequestComponent(_component.GetType());
		if (!_list.Contains(_component))
			_list.Add(_component);
	}

	// An entity type whose data names no model gets a blank one, as missing art is: an inactive template
	// under its database, carrying what its components need on the view (an Animator for the animator
	// component).
	public override void OnLoaded()
	{
		base.OnLoaded();
		if (prefab != null || Owner == null)
			return;
		Transform holder = Owner.transform.Find("Prefabs");
		if (holder == null)
		{
			GameObject go = new GameObject("Prefabs");
			go.SetActive(false);
			go.transform.SetParent(Owner.transform, false);
			holder = go.transform;
		}
		prefab = new GameObject(name);
		prefab.transform.SetParent(holder, false);
		foreach (ScriptableObject component in ComponentList())
		{
			for (Type type = component.GetType(); type != null; type = type.BaseType)
			{
				if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(ComponentBase<,>))
					continue;
				foreach (RequireComponent require in type.GetGenericArguments()[1].GetCustomAttributes(typeof(RequireComponent), true))
					foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
						if (needed != null && typeof(Component).IsAssignableFrom(needed) && prefab.GetComponent(needed) == null)
							prefab.AddComponent(needed);
				break;
			}
		}
		foreach (TypeSerialized view in ViewComponents)
		{
			Type type = view;
			if (type != null && typeof(Component).IsAssignableFrom(type) && prefab.GetComponent(type) == null)
				prefab.AddComponent(type);
		}
	}

	public T GetSettings<T>() where T : class
	{
		foreach (ScriptableObject settings in Settings)
		{
			T result = settings as T;
			if (result != null)
				return result;
		}
		return null;
	}

	public T GetValue<T>(string _key)
	{
		return GetValue(_key, default(T));
	}

	public T GetValue<T>(string _key, T _default)
	{
		return FilterValues.GetValue(this, _key, _default);
	}

	public EntityData GetParent(Player _player)
	{
		return Parent != null ? Parent : this;
	}

	// ---- shop packs ----

	public EntityBuildData GetPackLast()
	{
		return shopPacks.Length > 0 ? shopPacks[shopPacks.Length - 1] : null;
	}

	// The last pack open at the level; null below the first one.
	public EntityBuildData GetPackLast(int _level)
	{
		EntityBuildData result = null;
		foreach (EntityBuildData pack in shopPacks)
			if (pack != null && pack.level <= _level)
				result = pack;
		return result;
	}

	public EntityBuildData GetPackLast(Player _player)
	{
		return GetPackLast(LevelOf(_player));
	}

	// The first open pack whose count is not reached yet, else the last open one.
	public EntityBuildData GetPack(Player _player)
	{
		_player = _player ?? Player.Current;
		int level = LevelOf(_player);
		int count = CountOf(_player);
		foreach (EntityBuildData pack in shopPacks)
		{
			if (pack == null || pack.level > level)
				continue;
			if (pack.maxSelfCount < 0 || count < pack.maxSelfCount)
				return pack;
		}
		return GetPackLast(level);
	}

	public int GetBuildTime(Player _player)
	{
		EntityBuildData pack = GetPack(_player);
		return pack != null ? pack.buildTime : 0;
	}

	public int GetBuildReward(Player _player)
	{
		EntityBuildData pack = GetPack(_player);
		return pack != null ? pack.buildReward : 0;
	}

	public Item GetPrice(Player _player)
	{
		EntityBuildData pack = GetPack(_player);
		return pack != null ? pack.Item : new Item(ItemDatabase.instance.basicCurrency, 0);
	}

	public Item GetSellPrice(Player _player)
	{
		Item price = GetPrice(_player);
		return new Item(price.Data, Mathf.FloorToInt((int)price.Count * SellFactor));
	}

	// -1 means no limit.
	public int GetMaximum(Player _player)
	{
		EntityBuildData pack = GetPackLast(_player);
		return pack != null ? pack.maxSelfCount : 0;
	}

	public int GetMinLevel()
	{
		int level = int.MaxValue;
		foreach (EntityBuildData pack in shopPacks)
			if (pack != null)
				level = Mathf.Min(level, pack.level);
		return level == int.MaxValue ? 0 : level;
	}

	public CanBuyInfo CanBuy(Player _player)
	{
		_player = _player ?? Player.Current;
		CanBuyResult result = CanBuyResult.Success;
		List<string> reasons = new List<string>();

		EntityBuildData pack = GetPackLast(_player);
		if (pack == null)
		{
			result |= CanBuyResult.FailInsufficientLevel;
			reasons.Add(CanBuyResult.FailInsufficientLevel.ToString());
		}
		else
		{
			EntityBuildData open = GetPack(_player);
			if (open.maxSelfCount >= 0 && CountOf(_player) >= open.maxSelfCount)
			{
				result |= CanBuyResult.FailLimitReached;
				reasons.Add(CanBuyResult.FailLimitReached.ToString());
				// A later pack would allow more, only at a higher level.
				if (Array.Exists(shopPacks, p => p != null && p.level > LevelOf(_player)))
					result |= CanBuyResult.FailInsufficientLevel;
			}
			// A building whose pack needs workers is sold only to a city with that many citizens.
			if (_player != null && _player.Population != null && _player.Population.Value < open.PopulationRequired)
			{
				result |= CanBuyResult.FailPoplulationLimit;
				reasons.Add(CanBuyResult.FailPoplulationLimit.ToString());
			}
		}

		if (OnCanBuy != null)
		{
			foreach (CanBuyHandler handler in OnCanBuy.GetInvocationList())
			{
				bool canBuy = true;
				string message = null;
				handler(this, ref canBuy, ref message);
				if (canBuy)
					continue;
				result |= CanBuyResult.FailCustom;
				if (!string.IsNullOrEmpty(message))
					reasons.Add(message);
			}
		}
		return new CanBuyInfo(result, string.Join(",", reasons));
	}

	private static int LevelOf(Player _player)
	{
		_player = _player ?? Player.Current;
		return _player != null ? _player.level : 0;
	}

	private int CountOf(Player _player)
	{
		_player = _player ?? Player.Current;
		return _player != null && _player.Entities != null ? _player.Entities.GetEntities(this).Count : 0;
	}

	public override string GetCategoryKey()
	{
		return Category.ToString();
	}

	public override byte GetCategoryID()
	{
		return (byte)Category;
	}

	public override void SetCategory(byte _categoryID)
	{
		Category = (EntityCategory)_categoryID;
	}
}
