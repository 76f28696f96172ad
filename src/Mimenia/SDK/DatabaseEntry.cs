using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK
{
	// One record of a Database: its id (unique in the database), its name (also its text key) and icon.
	[Serializable]
	public class DatabaseEntry : ScriptableObject
	{
		public int id;
		// A field of its own, so that the name comes with the entry's data.
		public new string name;
		public Sprite icon;

		[NonSerialized]
		public Database Owner;

		// Called once its database has woken with its data, Owner set.
		public virtual void OnLoaded()
		{
		}

		public virtual List<ScriptableObject> ComponentList()
		{
			return new List<ScriptableObject>();
		}

		// A copy of this entry under another id, in the same database.
		public virtual DatabaseEntry Duplicate(int _id)
		{
			var copy = Instantiate(this);
			copy.id = _id;
			copy.name = name;
			copy.Owner = Owner;
			return copy;
		}

		public virtual string GetCategoryKey()
		{
			return Owner != null ? Owner.GetCategory(GetCategoryID()) : GetCategoryID().ToString();
		}

		public virtual byte GetCategoryID()
		{
			return 0;
		}

		public virtual void SetCategory(byte _categoryID)
		{
		}

		// Editor hooks: an entry keeps no settings cache of its own, and marking it changed only matters to the
		// editor's asset saving.
		protected virtual void SettingsFree()
		{
		}

		protected virtual void SetChanged()
		{
		}

		public override string ToString()
		{
			return name + " (" + id + ")";
		}
	}
}
