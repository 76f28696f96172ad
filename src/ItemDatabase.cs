/*
 * Stores item definitions, references to the currency and experience items, per-category settings,
 * and the tag names whose positions define ItemData.TagMask bits. Tag queries filter entries by
 * inclusive and exclusive masks and cache each result under the mask pair. Currency conversion
 * rates derive from the bank currency's BasicPrice.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;

[ExecuteInEditMode]
public class ItemDatabase : Database
{
	public ItemData basicCurrency;
	public ItemData bankCurrency;
	public ItemData exp;
	public ItemData secondaryCurrency;
	public int maxComponents;
	public List<CategorySettings> categorySettings = new List<CategorySettings>();
	public string[] Tags = new string[1];
	[SerializeField]
	int eraser;
	List<ItemData> emptyResult = new List<ItemData>(0);

	readonly Dictionary<TagPair, List<ItemData>> tag2Items = new Dictionary<TagPair, List<ItemData>>();

	/// <summary>
	/// Each id reads -1 when its item is unassigned; the private setter resolves an id through the
	/// indexer.
	/// </summary>
	public int basicCurrencyId
	{
		get { return basicCurrency != null ? basicCurrency.id : -1; }
		private set { basicCurrency = this[value]; }
	}

	public int bankCurrencyId
	{
		get { return bankCurrency != null ? bankCurrency.id : -1; }
		private set { bankCurrency = this[value]; }
	}
	
	public int expId
	{
		get { return exp != null ? exp.id : -1; }
		private set { exp = this[value]; }
	}
	
	public float SoftToHard
    {
        get {
			return 1f / bankCurrency.BasicPrice;
        }
	}

	public int HardToSoft
    {
        get {
			return bankCurrency.BasicPrice;
        }
	}

	public new ItemData this[int id]
	{
		get { return (ItemData)base[id]; }
	}



	public List<DatabaseEntry> getByCategory(ItemCategory cat)
	{
		return entries.FindAll(e => ((ItemData)e).Category == cat);
	}

	public List<DatabaseEntry> getByCategory(List<ItemCategory> cat)
	{
		return entries.FindAll(e => cat.Contains(((ItemData)e).Category));
	}

	/// <summary>
	/// Items must carry every inclusive bit and no exclusive bit, after both masks are trimmed by
	/// eraser. For example, inclusive 0110 with exclusive 0001 accepts an item with 1110 and
	/// rejects one with 0111. Later calls return the same cached list, and a zero mask returns the
	/// shared empty list, so callers must not modify the result.
	/// </summary>
	public List<ItemData> GetByTag(int _tagMask, int _exclusiveTagMask = 0)
	{
		if (_tagMask == 0)
			return emptyResult;
		_tagMask &= eraser;
		_exclusiveTagMask &= eraser;
		List<ItemData> data;
		var key = new TagPair(_tagMask, _exclusiveTagMask);
		if (tag2Items.TryGetValue(key, out data))
			return data;
		data = new List<ItemData>();
		foreach (ItemData itemData in entries)
		{
			if ((itemData.TagMask & _tagMask) == _tagMask && (itemData.TagMask & _exclusiveTagMask) == 0 )
				data.Add(itemData);
		}
		tag2Items.Add(key, data);
		return data;
	}
	/// <summary>
	/// Key for the tag cache; default struct equality compares both masks.
	/// </summary>
	struct TagPair
	{
		public TagPair(int _tag)
		{
			InclusiveTag = _tag;
			ExclusiveTag = 0;
		}

		public TagPair(int _inclusiveTag, int _exclusiveTag)
		{
			InclusiveTag = _inclusiveTag;
			ExclusiveTag = _exclusiveTag;
		}

		public int InclusiveTag;
		public int ExclusiveTag;
	}

	public int GetIDByName(string pName)
	{
		var e = entries.Find(e1 => e1.name.Equals(pName));
		return e == null ? -1 : e.id;
	}

	public DatabaseEntry GetItemDataByName(string pName)
	{
		return entries.Find(e1 => e1.name.Equals(pName));
	}

	/// <summary>
	/// Looks the name up in the singleton's Tags and queries a single-bit mask with no exclusions.
	/// A null or unknown name returns the shared empty list.
	/// </summary>
	public List<ItemData> GetByTag(string _tag)
	{
		if (_tag == null)
			return emptyResult;
		int tagIndex = instance.Tags.IndexOf(_tag);
		if (tagIndex < 0)
			return emptyResult;
		int tagMask = 1 << tagIndex;
		return GetByTag(tagMask);
	}

	public static ItemDatabase instance
	{
		get { return DataManager.items; }
	}

	public override string GetCategory(byte _index)
	{
		return ((ItemCategory) _index).ToString();
	}
	#region InnerClasses

	[Serializable]
	public class CategorySettings
	{
		public ItemCategory category;
		public bool craftProduct;
		public bool craftComponent;
		public Mimenia.SDK.Items.DisplayType DropEffect;
		public bool autoPrice;
		[ExpressionArgument("C", 1, "Цена компонентов")]
		[ExpressionArgument("T", 180d, "Время производства")]
		[ExpressionArgument("L", 1, "Уровень рецепта")]
		public Expression PriceExpression = new Expression("C + (1 + T / 150) * (1 + L ^ 0.2)");

		[ExpressionArgument("T", 180, "Время производства")]
		[ExpressionArgument("L", 1, "Уровень рецепта")]
		[ExpressionArgument("C", 1, "Цена компонентов")]
		public Expression ExpExpression = new Expression("(T / 250) * (1 + L ^ 0.2)");
		/// <summary>
		/// Holds one template per description type, copied from ItemDescription.Defaults and
		/// indexed by the type's byte value.
		/// </summary>
		public string[] DefaultDescriptions;
		public float maxError = 0.05f;
		public CategorySettings()
		{
			DefaultDescriptions = new string[ItemDescription.Defaults.Length];
			for (int i = DefaultDescriptions.Length - 1; i >= 0; i--) {
				DefaultDescriptions[i] = ItemDescription.Defaults[i];
			}
		}

	}
	#endregion
}
