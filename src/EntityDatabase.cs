/*
 * Stores the entity definitions and answers lookups over them: by id, name, category or behaviour
 * type, and by which entities make or use an item through their job-queue recipes. Producer
 * lookups read a serialized per-item table first and scan every entry otherwise. The nested
 * ProducerInfo converts between one producer and a list. GetNews combines the entries with the
 * current player's entities. Static members reach the database through DataManager.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using JetBrains.Annotations;
using UnityEngine;

public class EntityDatabase : Database
{
	[SerializeField]
	ProducerInfo[] producers = new ProducerInfo[0];

	public TypeSerialized DefaultBehaviour;

	public int maxRecepies;

	public List<CategorySettings> categorySettings = new List<CategorySettings>();

	public int storeId = 1;

	/// <summary>
	/// Returns the first settings object whose category matches, or null; later duplicates for a
	/// category are never reached.
	/// </summary>
	public CategorySettings GetSettings(EntityCategory _category)
	{
		return categorySettings.Find(t => t.category == _category);
	}

	/// <summary>
	/// Compares each entity's last build pack at this level with the one below. A pack appearing
	/// from null marks a new entity; a changed pack records the capacity gain, e.g. maxSelfCount 2
	/// then 5 gives Count 3. Recipes count only when their Level equals the level exactly.
	/// Unlockables come from the player's entities, not from this database.
	/// </summary>
	public static NewsReport GetNews(int _level)
	{
		var result = new NewsReport();
		foreach (EntityData data in instance.entries)
		{
			EntityBuildData current = data.GetPackLast(_level);
			if (current == null)
				continue;
			EntityBuildData previous = data.GetPackLast(_level - 1);
			if (current != previous)
			{
				if (previous == null)
					result.NewEntities.Add(data);
				else
					result.IncreasedCapacity.Add(new NewsReport.EntityCapacity(data, current.maxSelfCount - previous.maxSelfCount));
			}
			var recepiesSource = data.GetSettings<ComponentJobQueueSettings>();
			if (recepiesSource != null)
				foreach (var recepie in recepiesSource.RecipeList)
				{
					if (recepie.Level == _level)
						result.NewReceipes.Add(recepie.Item.Data);
				}
		}
		var entitiesToUnlock = Player.Current.Entities.GetEntities<IUnlockable>();
		foreach (var entity in entitiesToUnlock)
		{
			if (entity.GetUnlockLevel() == _level)
				result.Unlocked.Add(((EntityBase)entity));
		}
		return result;
	}

	public new EntityData this[int id]
	{
		get { return (EntityData)base[id]; }
	}

	public new EntityData this[string _name]
	{
		get { return (EntityData)entries.Find(e => e.name == _name); }
	}

	/// <summary>
	/// An in-range id reads the serialized table directly, so an empty slot yields null without a
	/// scan. The implicit conversion returns the first producer in the list.
	/// </summary>
	[CanBeNull]
	public EntityData GetProducer(int _itemId)
	{
		return producers.IsInRange(_itemId) ? producers[_itemId] : FindProducer(_itemId);
	}
	[CanBeNull]
	public List<EntityData> GetProducers(int _itemId)
	{
		return producers.IsInRange(_itemId) ? producers[_itemId] : FindProducer(_itemId);
	}

	/// <summary>
	/// Returns null rather than an empty list when no entry has a recipe for the item, and for
	/// negative ids.
	/// </summary>
	ProducerInfo FindProducer(int _itemId)
	{
		if (_itemId < 0)
			return null;
		ProducerInfo info = null;
		foreach (EntityData entity in entries)
		{
			var recipeList = entity.GetSettings<ComponentJobQueueSettings>();
			if(recipeList != null && recipeList.GotRecipe(_itemId))
			{
				if(info == null)
					info = new ProducerInfo();
				info.List.Add(entity);
			}
		}
		return info;
	}
	/// <summary>
	/// Uses the same recipe test as FindProducer but returns an empty list when nothing matches.
	/// </summary>
	public List<EntityData> GetUsers(int itemID)
	{
		List<EntityData> info = new List<EntityData>();
		foreach (EntityData entity in entries)
		{
			var recipeList = entity.GetSettings<ComponentJobQueueSettings>();
			if (recipeList != null && recipeList.GotRecipe(itemID))
				info.Add( entity);
		}
		return info;
	}

	public DatabaseEntry GetByName(string pName)
	{
		return entries.Find(e => ((EntityData)e).name.Equals(pName));
	}

	public List<DatabaseEntry> GetByCategory(EntityCategory cat)
	{
		return entries.FindAll(e => ((EntityData)e).Category == cat);
	}

	public List<DatabaseEntry> GetByCategory(params EntityCategory[] cat)
	{
		return entries.FindAll(e => cat.Contains(((EntityData)e).Category));
	}

	public List<DatabaseEntry> GetByBehaviour<TBehaviour>() where TBehaviour : EntityBase
	{
		return entries.FindAll(e => typeof(TBehaviour).IsAssignableFrom(((EntityData)e).GetBehaviour()));
	}

	public static EntityDatabase instance
	{
		get { return DataManager.entities; }
	}

	public override string GetCategory(byte _index)
	{
		return ((EntityCategory)_index).ToString();
	}
	#region InnerClasses

	[Serializable]
	public class CategorySettings
	{
		public Sprite Icon;
		public TypeSerialized CustomBehaviour;
		public EntityCategory category;
		public EntityCategory parentCategory;
		public List<ScriptableObject> Components = new List<ScriptableObject>();

		/// <summary>
		/// Reads Unity RequireComponent attributes, inherited ones included. Each non-null required
		/// type is requested from the database's component store. A component the list already
		/// holds is skipped, so repeated calls add no duplicates.
		/// </summary>
		public static void CheckRequiredComponents(Type _script, List<ScriptableObject> _components)
		{
			if (_script == null) return;
			if (!_script.IsDefined(typeof (RequireComponent), true)) return;
			var requires = _script.GetCustomAttributes(typeof (RequireComponent), true);
			foreach (RequireComponent data in requires)
			{
				Type[] types = {data.m_Type0, data.m_Type1, data.m_Type2};
				foreach (Type type in types)
				{
					if (type != null)
					{
						var req = (ScriptableObject)instance.Components.RequestComponent(type);
						if (_components.IndexOf(req) < 0)
							_components.Add(req);
					}
				}
			}
		}
	}

	public class NewsReport
	{
		public List<EntityData> NewEntities = new List<EntityData>();
		public List<ItemData> NewReceipes = new List<ItemData>();
		public List<EntityCapacity> IncreasedCapacity = new List<EntityCapacity>();
		public List<EntityBase> Unlocked = new List<EntityBase>();
		public struct EntityCapacity
		{
			public EntityData Entity;

			public int Count;

			public EntityCapacity(EntityData _entity, int _count)
			{
				Entity = _entity;
				Count = _count;
			}
		}
	}
	[Serializable]
	class ProducerInfo
	{
		public List<EntityData> List = new List<EntityData>();
		/// <summary>
		/// Lets a plain list be stored as a table entry. A null ProducerInfo converts to null for
		/// both the single result and the list result.
		/// </summary>
		public static implicit operator ProducerInfo(List<EntityData> _list)
		{
			return new ProducerInfo { List = _list };
		}
		public static implicit operator EntityData(ProducerInfo _info)
		{
			return _info != null ? _info.List.First(null) : null;
		}
		public static implicit operator List<EntityData>(ProducerInfo _info)
		{
			return _info != null ? _info.List : null;
		}
	}
	public interface IUnlockable
	{
		int GetUnlockLevel();
		bool IsRepaired { get; }
		event Action OnRepaired;
	}
	#endregion
}
