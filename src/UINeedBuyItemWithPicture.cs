/*
 * Adds a localized title and description to the purchase window. Subclasses supply the locale keys
 * through two overridable methods, and the texts are set after the base class has filled the item
 * list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Items;

public class UINeedBuyItemWithPicture : UINeedBuyItem
{
	[SerializeField] protected Text titleText;
	[SerializeField] protected Text descriptionText;

	protected virtual string LocaleKeyTitle()
	{
		return string.Empty;
	}

	protected virtual string LocaleKeyDescription()
	{
		return string.Empty;
	}

	public override void SetItems(IList<Item> items, StatisticTag pTag, GameObject pObj)
	{
		base.SetItems(items, pTag, pObj);
		
		SetCurrentTitleAndImage();
	}

	/// <summary>
	/// Either text field may be left unassigned in the scene, and is then skipped.
	/// </summary>
	void SetCurrentTitleAndImage()
	{
		if (titleText != null)
		{
			titleText.text = Language.Get(LocaleKeyTitle());
		}
		if (descriptionText != null)
		{
			descriptionText.text = Language.Get(LocaleKeyDescription());
		}
	}
}
