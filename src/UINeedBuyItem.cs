/*
 * Fills the item window with purchasable entries, opening it first if it is closed, and rebuilds
 * the whole list whenever an entry reports a change. SetItems keeps its tag and object in fields
 * so those rebuilds reuse them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Items;

public class UINeedBuyItem : UINeedItem
{
	public UINeedBuyItem()
	{
	}

	public override void SetItems(IList<Item> items, StatisticTag pTag, GameObject pObj)
	{
		myObj = pObj;
		myTag = pTag;

		if (!IsOpened)
			Open();

		var index = 0;
		itemsList.Clear();
		foreach(Item item in items)
		{
			(itemsList.getElement(index++) as BuyItemPrefab).Init(item, () => {
				// Rebuilds from the same items and the stored tag and object, so every row is
				// refreshed together.
				SetItems(items, myTag, myObj);
			}, myTag, myObj);
		}

		CheckButtonActive(items);
	}

	protected void CheckButtonActive(IList<Item> items)
	{
		var normalUpgrade = true;
		foreach(Item item in items)
		{
			var count = (int)item.Count;
			var playerItemCount = Player.Current.Items.ItemCount(item.id);
			normalUpgrade &= count <= playerItemCount;
		}
	}
}
