/*
 * Holds one description tag and icon and builds the display tag once, putting the item name in {0}
 * and the first producer's name in {1}.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemDescription
{
	public static readonly string[] Defaults;
	/// <summary>
	/// Builds one template per Type name, e.g. {0}_info_use.
	/// </summary>
	static ItemDescription()
	{
		var names = Enum.GetNames(typeof(Type));
		Defaults = new string[names.Length];
		for (int i = Defaults.Length - 1; i >= 0; i--)
		{
			Defaults[i] = "{0}_" + names[i];
		}
	}
	[NonSerialized]
	public readonly Type TagType;
	public string Tag;
	public Sprite Icon;
	private string cachedTag;

	public ItemDescription(Type _tagType, string _tag)
	{
		TagType = _tagType;
		Tag = _tag;
	}

	public string CacheTag(ItemData _item)
	{
		// Only a non-empty result is cached, and only for this instance.
		if (!string.IsNullOrEmpty(cachedTag))
			return cachedTag;
		cachedTag = (string.IsNullOrEmpty(Tag) ? _item.Settings.DefaultDescriptions[(byte)TagType] : Tag).Replace("{0}", _item.name);
		var producer = EntityDatabase.instance.GetProducer(_item.id);
		if (producer != null)
			cachedTag = cachedTag.Replace("{1}", producer.name);
		return cachedTag;
	}

	public enum Type : byte
	{
		info,
		info_use,
		product,
	}
}
