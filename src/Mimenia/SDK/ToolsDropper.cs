using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;

namespace Mimenia.SDK
{
	// The items (tools) an entity type drops besides its recipes, read from the entity type's values:
	// "Drop0", "Drop1" ... name the items (id or name), "DropCount0", "DropCount1" ... their counts (1 if
	// not given).
	public static class ToolsDropper
	{
		private const string DropKey = "Drop";
		private const string CountKey = "DropCount";

		// Null when the entity type drops nothing.
		public static Item[] GetEntityDrop(EntityData _entity)
		{
			if (_entity == null)
				return null;
			var result = new List<Item>();
			for (int i = 0; ; i++)
			{
				var item = FilterValues.GetValue(_entity, DropKey + i, (ItemData)null);
				if (item == null)
					break;
				result.Add(new Item(item, FilterValues.GetValue(_entity, CountKey + i, 1)));
			}
			return result.Count > 0 ? result.ToArray() : null;
		}

		// Collecting a debris or pickup (EntityCollectable.OnCollect) pays out its type's drop; refused when the drop does
		// not fit in the storage. Registered by the clicker manager, which the map carries.
		public static bool Collect(EntityCollectable _entity, bool _forced)
		{
			if (_entity == null || _entity.Player == null)
				return false;
			var drop = GetEntityDrop(_entity.EntityData);
			if (drop == null)
				return true;
			return _entity.Player.Items.AddItems(drop, _entity.ViewGameObject, Plugins.StatisticTag.GarbageOut, ProcessMethod.Reject, DisplayType.Drop);
		}

		public static IEnumerable<EntityData> GetDroppers(ItemData _item)
		{
			if (_item == null || EntityDatabase.instance == null)
				yield break;
			foreach (var entry in EntityDatabase.instance.entries)
			{
				var drops = GetEntityDrop(entry as EntityData);
				if (drops != null && System.Array.Exists(drops, d => d.id == _item.id))
					yield return (EntityData)entry;
			}
		}
	}
}
