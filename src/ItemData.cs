/*
 * Defines one item: its category, price, tag bitmask, level and quest gate, a per-type description
 * table and an optional recipe. Category settings come from ItemDatabase and are cached on first
 * use. Descriptions are resolved through ItemDescription, using the item's first producer from
 * EntityDatabase. Availability checks read the player's level, quests and owned entities.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using UnityEngine;

[Serializable]
public class ItemData : DatabaseEntry
{
	public ItemCategory Category;
	public int BasicPrice;
	public float ExpOnUse;
	[NonSerialized]
	private ItemDatabase.CategorySettings settings;

	public ItemDescription[] ItemDescriptions;
	public int TagMask;
	public QuestData QuestRequired;
	public bool Weightless;
	public int Level;
	[SerializeField]
	ItemCraftData recipe;

	/// <summary>
	/// Creates one empty description per ItemDescription.Type, so the table can be indexed by the
	/// type's byte value.
	/// </summary>
	public ItemData()
	{
		ItemDescriptions = new ItemDescription[ItemDescription.Defaults.Length];
		for (int i = ItemDescriptions.Length - 1; i >= 0; i--)
		{
			ItemDescriptions[i] = new ItemDescription((ItemDescription.Type)i, string.Empty);
		}
	}

	public ItemDatabase.CategorySettings Settings
	{
		get
		{
			if (settings != null)
				return settings;
			// Tries the entry at the category's byte value and keeps it only if its category
			// matches; otherwise a linear search runs. A null result is not cached, so the lookup
			// repeats on the next read.
			settings = ItemDatabase.instance.categorySettings.Get((byte)Category, null);

			return settings != null && settings.category == Category
				? settings
				: (settings = ItemDatabase.instance.categorySettings.Find(_i => _i.category == Category));
		}
	}

	/// <summary>
	/// The icon prefers the description's sprite, then the producer's icon, then the item's icon.
	/// The producer's name is a format argument only when a producer exists.
	/// </summary>
	public static void GetDecription(ItemData _item, ItemDescription _description, out string _text, out Sprite _sprite)
	{
		var tag = _description.CacheTag(_item);
		var producer = EntityDatabase.instance.GetProducer(_item.id);
		_text = producer == null ? Language.Get(tag, Language.Get(_item.name)) : Language.Get(tag, Language.Get(_item.name), Language.Get(producer.name));
		_sprite = _description.Icon != null
			? _description.Icon
			: producer != null ? producer.icon : _item.icon;
	}

	public static string GetDecription(ItemData _item, ItemDescription _description)
	{
		string text;
		Sprite sprite;
		GetDecription(_item, _description, out text, out sprite);
		return text;
	}

	public void GetDecription(ItemDescription.Type _type, out string _text, out Sprite _sprite)
	{
		GetDecription(this, ItemDescriptions[(byte)_type], out _text, out _sprite);
	}

	public string GetDecription(ItemDescription.Type _type)
	{
		string text;
		Sprite sprite;
		GetDecription(_type, out text, out sprite);
		return text;
	}

	public string GetDescriptionTag(ItemDescription.Type _type)
	{
		var i = (byte)_type;

		var description = ItemDescriptions[i];
		// Unlike CacheTag, this is not cached and fills only {0}.
		return (string.IsNullOrEmpty(description.Tag) ? Settings.DefaultDescriptions[i] : description.Tag).Replace("{0}", name);
	}

	public bool GotTag(string _tag)
	{
		var index = ItemDatabase.instance.Tags.IndexOf(_tag);
		if(index < 0)
			return false;
		// Bit positions follow the tag's index in Tags, e.g. index 3 tests mask bit 8.
		return (TagMask & (1 << index)) > 0;
	}

	public ItemCraftData Recipe
	{
		get
		{
			if (recipe == null)
			{
				recipe = new ItemCraftData
				{
					Item = new Item(this, 1),
					Level = 200
				};
			}
			// Set on every read so the recipe's item points back at this item. A missing recipe is
			// created with quantity 1 and level 200.
			recipe.Item.Data = this;
			return recipe;
		}
		set { recipe = value; }
	}

	public ItemCraftData GetRecipe()
	{
		return Recipe;
	}

	public ItemCraftData GetRecipe(EntityData _entity)
	{
		var recipeComponent = _entity.GetSettings<ComponentJobQueueSettings>();
		// Falls back to the field, not the Recipe property, so no default recipe is created here.
		if (recipeComponent == null)
			return recipe;

		var entityRecipe = recipeComponent.RecipeList.Find(t => t.Item.Data == this);
		return entityRecipe != null ? entityRecipe : recipe;
	}

	public ItemCraftData GetRecipe(EntityBase _data)
	{
		return GetRecipe(_data.EntityData);
	}
	public ItemCraftData GetRecipe(iComponentData _data)
	{
		return GetRecipe(_data.Entity.EntityData);
	}

	public bool CanBeProduced(Player pPlayer)
	{
		if (Level > pPlayer.level)
			return false;

		// The quest gate applies only below QuestRequired.Level + 2. With quest level 5, a level 6
		// player needs the quest complete or active; a level 7 player does not.
		if (QuestRequired != null && QuestRequired.Level + 2 > pPlayer.level)
		{
			bool found = false;
			foreach (var list in pPlayer.Quests.AllQuests)
			{
				if (list.IsComplete(QuestRequired) || list.GetActive(QuestRequired) != null)
				{
					found = true;
					break;
				}
			}
			if (!found)
				return false;
		}

		return true;
	}

	public bool CanBeProducedNow(Player player)
	{
		var producers = player.Entities.GetEntities<EntityProducer>();
		foreach (var producer in producers)
		{
			var recipes = producer.GetSettings<ComponentJobQueueSettings>();
			if (recipes != null && recipes.RecipeList.Find(x => x.Item.id == id) != null)
				return true;
		}

		// Otherwise the item is producible when the player owns an entity whose data is one of the
		// item's droppers.
		var entities = player.Entities.GetEntities<EntityBase>();
		foreach (var dropper in ToolsDropper.GetDroppers(this))
		{
			if (entities.Find(x => x.EntityData == dropper) != null)
				return true;
		}
		return false;
	}

	public int hardPrice
	{
		// Converts to hard currency and rounds up, e.g. bank price 10 and BasicPrice 25 give 2.5,
		// then 3.
		get { return Mathf.CeilToInt(ItemDatabase.instance.SoftToHard * BasicPrice); }
	}

	public bool craftable
	{
		get
		{
			var category = Settings;
			return category != null && category.craftProduct;
		}
	}

	public bool craftUsable
	{
		get
		{
			var category = Settings;
			return category != null && category.craftComponent;
		}
	}

	public override System.Collections.Generic.List<UnityEngine.ScriptableObject> ComponentList()
	{
		return null;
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
		Category = (ItemCategory)_categoryID;
	}
}
