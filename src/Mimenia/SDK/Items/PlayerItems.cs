using System;
using System.Collections.Generic;
using System.Globalization;
using Mimenia.SDK.GUI;
using Mimenia.SDK.IAP;
using Mimenia.SDK.Plugins;
using UnityEngine;

namespace Mimenia.SDK.Items
{
	/// <summary>
	/// The player's inventory: item counts, the storage that limits them and its upgrades. Every
	/// change raises ItemsUpdatedEvent with the signed change, then an effect that ends in
	/// ItemUpdatedEventEnd.
	/// </summary>
	public class PlayerItems : PlayerStored
	{
		public const string NameShort = "it";
		public const string NameFull = "Items";

		public class Effect
		{
			public int Id;
			public int Count;
			public GameObject Object;
			public DisplayType Display;
			public bool IsFirstTime;
		}

		/// <summary>
		/// Effects held between EffectDelayBegin and EffectDelayEnd, to be played later.
		/// </summary>
		public class EffectStack
		{
			public readonly List<Effect> Stack = new List<Effect>();
		}

		public event Action<int, int, StatisticTag> ItemsUpdatedEvent;
		public event Action<int, int, GameObject, DisplayType, bool> ItemUpdatedEventEnd;
		public static event Action<Player, int, int, StatisticTag> ItemsUpdatedEventGlobal;
		public static event Action<VirtualGood> OnGlobalPurchased;
		public static event Action<Player, int> OnStorageUpgraded;

		// Storage size is BaseSize + SizeStep * level; an upgrade from level L costs
		// UpgradeBasePrice times (L + 1).
		public int BaseSize = 50;
		public int SizeStep = 25;
		public List<Item> UpgradeBasePrice = new List<Item>();
		// Given when there is no save to load.
		public List<Item> StartItems = new List<Item>();

		readonly Dictionary<int, int> counts = new Dictionary<int, int>();
		// Ids the player has ever owned; the first gain of an id is flagged in its effect.
		readonly HashSet<int> known = new HashSet<int>();
		readonly Stack<EffectStack> delayed = new Stack<EffectStack>();
		int storageLevel;

		public Item Coins
		{
			get { return GetItem(ItemDatabase.instance.basicCurrencyId); }
		}

		public Item Gems
		{
			get { return GetItem(ItemDatabase.instance.bankCurrencyId); }
		}

		public Item Experience
		{
			get { return GetItem(ItemDatabase.instance.expId); }
		}

		/// <summary>
		/// A new Item with the owned count; changing it does not change the inventory.
		/// </summary>
		Item GetItem(int _id)
		{
			return new Item(_id, ItemCount(_id));
		}

		public int ItemCount(int _id)
		{
			int count;
			return counts.TryGetValue(_id, out count) ? count : 0;
		}

		#region Storage
		public int StorageLevel
		{
			get { return storageLevel; }
		}

		public int Size
		{
			get { return BaseSize + SizeStep * storageLevel; }
		}

		public int NextSize
		{
			get { return Size + SizeStep; }
		}

		/// <summary>
		/// Currency and weightless items take no storage space.
		/// </summary>
		static bool TakesSpace(int _id)
		{
			var data = ItemDatabase.instance[_id];
			return data != null && !data.Weightless && data.Category != ItemCategory.Currency;
		}

		/// <summary>
		/// Units of all items that take storage space.
		/// </summary>
		public int totalCount()
		{
			int result = 0;
			foreach (var pair in counts)
				if (TakesSpace(pair.Key))
					result += pair.Value;
			return result;
		}

		/// <summary>
		/// What fills the storage: the items that take space plus the buildings put in storage.
		/// </summary>
		public int StorageItemsCount()
		{
			var entities = Player != null ? Player.Entities : null;
			return totalCount() + (entities != null ? entities.storageCount() : 0);
		}

		int FreeSpace
		{
			get { return Mathf.Max(0, Size - StorageItemsCount()); }
		}

		public List<Item> UpgradePrice()
		{
			var result = new List<Item>(UpgradeBasePrice.Count);
			foreach (var item in UpgradeBasePrice)
				result.Add(new Item(item.id, item.Count * (storageLevel + 1)));
			return result;
		}

		/// <summary>
		/// Pays the upgrade price and raises the storage level; false when the player can't pay.
		/// </summary>
		public bool TryUpgrade()
		{
			if (!RemoveItems(UpgradePrice(), null, StatisticTag.SLOTBUY))
				return false;
			storageLevel++;
			OnStorageUpgraded?.Invoke(Player, storageLevel);
			return true;
		}
		#endregion

		#region Adding
		static bool ChecksSpace(ProcessMethod _method)
		{
			return _method == ProcessMethod.Reject || _method == ProcessMethod.Partial ||
			       _method == ProcessMethod.Instant || _method == ProcessMethod.Trade;
		}

		public bool CanAddItem(int _id, int _count)
		{
			return CanAddItems(new[] { new Item(_id, _count) }, ProcessMethod.Reject);
		}

		/// <summary>
		/// True when every item fits in the free space, or when the method does not check it.
		/// Partial always adds something, so it is always true.
		/// </summary>
		public bool CanAddItems(IList<Item> _items, ProcessMethod _method)
		{
			if (!ChecksSpace(_method) || _method == ProcessMethod.Partial)
				return true;
			int need = 0;
			foreach (var item in _items)
				if (item != null && item.Count > 0 && TakesSpace(item.id))
					need += item.Count;
			return need <= FreeSpace;
		}

		public bool AddItem(Item _item, GameObject _target, StatisticTag _tag, ProcessMethod _method = ProcessMethod.Reject, DisplayType _display = DisplayType.Normal)
		{
			return AddItems(new[] { _item }, _target, _tag, _method, _display);
		}

		public bool AddItem(int _id, int _count, GameObject _target, StatisticTag _tag, ProcessMethod _method = ProcessMethod.Reject, DisplayType _display = DisplayType.Normal)
		{
			return AddItems(new[] { new Item(_id, _count) }, _target, _tag, _method, _display);
		}

		/// <summary>
		/// With Reject (and Instant, Trade) nothing is added unless everything fits; with Partial
		/// each item is cut to the free space and the result tells whether all of it fitted.
		/// </summary>
		public bool AddItems(IList<Item> items, GameObject target = null, StatisticTag statisticTag = default(StatisticTag), ProcessMethod rejectedMethod = ProcessMethod.Reject, DisplayType display = DisplayType.Normal)
		{
			if (items == null)
				return false;
			if (!CanAddItems(items, rejectedMethod))
				return false;
			bool all = true;
			foreach (var item in items)
			{
				if (item == null || item.Count <= 0)
					continue;
				int count = item.Count;
				if (rejectedMethod == ProcessMethod.Partial && TakesSpace(item.id) && count > FreeSpace)
				{
					count = FreeSpace;
					all = false;
				}
				if (count > 0)
					Change(item.id, count, target, statisticTag, rejectedMethod == ProcessMethod.Silently ? DisplayType.Hidden : display, rejectedMethod == ProcessMethod.Instant);
			}
			return all;
		}

		/// <summary>
		/// Credits a paid store product and tells the offers about the purchase.
		/// </summary>
		public bool AddPurchase(VirtualGood _good, GameObject _target = null)
		{
			bool result = AddItem(_good.id, (int)_good.amount, _target, StatisticTag.SHOP_BUY, ProcessMethod.Force, DisplayType.Normal);
			OnGlobalPurchased?.Invoke(_good);
			return result;
		}
		#endregion

		#region Removing
		/// <summary>
		/// Adds up the counts per id, so a list naming one item twice needs both amounts.
		/// </summary>
		public bool CanRemoveItems(IList<Item> _items, int _multiplier)
		{
			foreach (var item in AddItemsToListWithoutDuplicates(_items))
				if (item.Count * _multiplier > ItemCount(item.id))
					return false;
			return true;
		}

		public bool CanRemoveItem(Item _item)
		{
			return _item != null && CanRemoveItem(_item.id, _item.Count);
		}

		public bool CanRemoveItem(int _id, int _count)
		{
			return _count <= ItemCount(_id);
		}

		/// <summary>
		/// All or nothing: removes every item only if the player has all of them.
		/// </summary>
		public bool RemoveItems(IList<Item> _items, GameObject _target, StatisticTag _tag)
		{
			if (_items == null || !CanRemoveItems(_items, 1))
				return false;
			foreach (var item in _items)
				if (item != null && item.Count > 0)
					Change(item.id, -item.Count, _target, _tag, DisplayType.Normal, true);
			return true;
		}

		public bool RemoveItem(int _id, int _count, GameObject _target, StatisticTag _tag)
		{
			return RemoveItems(new[] { new Item(_id, _count) }, _target, _tag);
		}

		public bool RemoveItem(Item _item, int _count, GameObject _target, StatisticTag _tag)
		{
			return _item != null && RemoveItem(_item.id, _count, _target, _tag);
		}

		public bool RemoveItem(Item _item, GameObject _target, StatisticTag _tag)
		{
			return _item != null && RemoveItem(_item.id, _item.Count, _target, _tag);
		}

		/// <summary>
		/// What is missing of _items: for 5 wood needed and 2 owned, 3 wood.
		/// </summary>
		public Item[] NotEnought(IList<Item> _items)
		{
			var result = new List<Item>();
			foreach (var item in AddItemsToListWithoutDuplicates(_items))
			{
				int missing = item.Count - ItemCount(item.id);
				if (missing > 0)
					result.Add(new Item(item.id, missing));
			}
			return result.ToArray();
		}
		#endregion

		/// <summary>
		/// Copies of the owned items of one category.
		/// </summary>
		public List<Item> GetItemTypesByCategory(ItemCategory _category)
		{
			var result = new List<Item>();
			foreach (var pair in counts)
			{
				if (pair.Value <= 0)
					continue;
				var data = ItemDatabase.instance[pair.Key];
				if (data != null && data.Category == _category)
					result.Add(new Item(data, pair.Value));
			}
			return result;
		}

		/// <summary>
		/// Adds copies of _src to _dst, summing the counts of items with the same id.
		/// </summary>
		public static void AddItemsToListWithoutDuplicates(IList<Item> _src, List<Item> _dst)
		{
			if (_src == null)
				return;
			foreach (var item in _src)
			{
				if (item == null)
					continue;
				var same = _dst.Find(t => t.id == item.id);
				if (same != null)
					same.Count += item.Count;
				else
					_dst.Add(new Item(item));
			}
		}

		public static List<Item> AddItemsToListWithoutDuplicates(IList<Item> _src)
		{
			var result = new List<Item>();
			AddItemsToListWithoutDuplicates(_src, result);
			return result;
		}

		void Change(int _id, int _delta, GameObject _target, StatisticTag _tag, DisplayType _display, bool _instant)
		{
			counts[_id] = ItemCount(_id) + _delta;
			bool firstTime = _delta > 0 && known.Add(_id);
			ItemsUpdatedEvent?.Invoke(_id, _delta, _tag);
			ItemsUpdatedEventGlobal?.Invoke(Player, _id, _delta, _tag);

			var effect = new Effect { Id = _id, Count = _delta, Object = _target, Display = _display, IsFirstTime = firstTime };
			if (_instant || delayed.Count == 0)
				Play(effect);
			else
				delayed.Peek().Stack.Add(effect);
		}

		#region Effects
		/// <summary>
		/// Holds the effects of the following changes until EffectDelayEnd; calls may nest.
		/// </summary>
		public void EffectDelayBegin()
		{
			delayed.Push(new EffectStack());
		}

		public EffectStack EffectDelayEnd()
		{
			return delayed.Count > 0 ? delayed.Pop() : new EffectStack();
		}

		public void EffectDelayExecute(EffectStack _stack)
		{
			if (_stack == null)
				return;
			foreach (var effect in _stack.Stack)
				Play(effect);
			_stack.Stack.Clear();
		}

		/// <summary>
		/// Nothing is drawn: a popup opens ItemDropInterface, and every effect ends at once.
		/// </summary>
		void Play(Effect _effect)
		{
			var display = _effect.Display;
			if (display == DisplayType.Drop)
			{
				var data = ItemDatabase.instance[_effect.Id];
				var settings = data != null ? data.Settings : null;
				display = settings != null && settings.DropEffect != DisplayType.Drop ? settings.DropEffect : DisplayType.Normal;
			}
			if (display == DisplayType.Popup && _effect.Count > 0)
				GUIManager.Instance.GetWindow<ItemDropInterface>().Show(_effect.Id, _effect.Count);
			ItemUpdatedEventEnd?.Invoke(_effect.Id, _effect.Count, _effect.Object, display, _effect.IsFirstTime);
		}
		#endregion

		#region Saving
		public override JsonObject Serialize()
		{
			var items = new JsonArray();
			foreach (var pair in counts)
				if (pair.Value != 0)
					items.Add(new Item(pair.Key, pair.Value).Serialize());
			var ids = new JsonArray();
			foreach (var id in known)
				ids.Add(id);
			var result = new JsonObject();
			result["i"] = items;
			result["k"] = ids;
			result["l"] = storageLevel;
			return result;
		}

		public override void BeforeDeserialize()
		{
			counts.Clear();
			known.Clear();
			storageLevel = 0;
		}

		/// <summary>
		/// Without a save the player starts with StartItems.
		/// </summary>
		public override void Deserialize(JsonObject _data)
		{
			BeforeDeserialize();
			if (_data == null)
			{
				foreach (var item in StartItems)
				{
					counts[item.id] = ItemCount(item.id) + item.Count;
					known.Add(item.id);
				}
				return;
			}
			storageLevel = _data.Get("l", 0);
			var items = _data.Get("i", (JsonArray)null);
			if (items != null)
				foreach (var entry in items)
				{
					var item = new Item((JsonObject)entry);
					counts[item.id] = item.Count;
				}
			var ids = _data.Get("k", (JsonArray)null);
			if (ids != null)
				foreach (var id in ids)
					known.Add(Convert.ToInt32(id, CultureInfo.InvariantCulture));
		}
		#endregion
	}
}
