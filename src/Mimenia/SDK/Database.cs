using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;

namespace Mimenia.SDK
{
	// A scene object holding a table of entries, found by id or by name, and the shared component assets the
	// entries use.
	public abstract class Database : MonoBehaviour
	{
		public List<DatabaseEntry> entries = new List<DatabaseEntry>();
		public ComponentStorage Components = new ComponentStorage();

		[NonSerialized]
		private Dictionary<int, DatabaseEntry> byId;
		[NonSerialized]
		private int indexedCount = -1;
		[NonSerialized]
		private int maxId = -1;

		public DatabaseEntry this[int _id]
		{
			get
			{
				DatabaseEntry entry;
				Index(false);
				if (byId.TryGetValue(_id, out entry) && entry != null && entry.id == _id)
					return entry;
				// An entry added or renumbered since the last lookup: index again once.
				Index(true);
				return byId.TryGetValue(_id, out entry) ? entry : null;
			}
		}

		public DatabaseEntry this[string _name]
		{
			get { return _name == null ? null : entries.Find(e => e != null && e.name == _name); }
		}

		public int maxID
		{
			get
			{
				Index(false);
				return maxId;
			}
		}

		// The entries know their database (Owner) from the start, also those reached by a plain walk of the list.
		protected virtual void Awake()
		{
			Index(true);
			// Then each entry completes what its data leaves out (an entity type's blank model, ...).
			foreach (var entry in entries)
				if (entry != null)
					entry.OnLoaded();
		}

		public virtual string GetCategory(byte _index)
		{
			return _index.ToString();
		}

		private void Index(bool _force)
		{
			if (!_force && byId != null && indexedCount == entries.Count)
				return;
			byId = new Dictionary<int, DatabaseEntry>(entries.Count);
			maxId = -1;
			foreach (var entry in entries)
			{
				if (entry == null)
					continue;
				entry.Owner = this;
				if (byId.ContainsKey(entry.id))
					Debug.LogError(name + ": id " + entry.id + " is used by " + byId[entry.id].name + " and " + entry.name);
				else
					byId.Add(entry.id, entry);
				maxId = Math.Max(maxId, entry.id);
			}
			indexedCount = entries.Count;
		}

		// The component assets of a database: one shared instance per component type.
		[Serializable]
		public class ComponentStorage
		{
			public List<ScriptableObject> List = new List<ScriptableObject>();

			public List<iComponent> GetComponents()
			{
				var result = new List<iComponent>(List.Count);
				foreach (var component in List)
					if (component is iComponent)
						result.Add((iComponent)component);
				return result;
			}

			// The instance of exactly this type, made and kept on first request.
			public ScriptableObject RequestComponent(Type _type)
			{
				var component = List.Find(c => c != null && c.GetType() == _type);
				if (component == null)
				{
					component = ScriptableObject.CreateInstance(_type);
					component.name = _type.Name;
					List.Add(component);
				}
				return component;
			}
		}
	}
}
