/*
 * Shows a quest's tasks as loadable entries and builds a matching item list. When an entry calls
 * back, the list is redrawn from the same quest info.
 */
using UnityEngine;
using System.Collections.Generic;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Items;

public class UINeedQuestItem : UINeedBuyItem
{
	protected List<Item> items;

	public UINeedQuestItem()
	{
	}

	protected virtual void SetItems(OtherQuestInfo questInfo)
	{
		if (!IsOpened)
			Open();

		var itterator = 0;
		itemsList.Clear();
		var tasks = questInfo.tasks;
		items = new List<Item>();

		foreach(var task in tasks)
		{
			(itemsList.getElement(itterator++) as LoadItemPrefab).Init(task, () => { SetItems(questInfo); });
			// A task that is not yet ready becomes a zero-count requirement of the same item.
			items.Add ( task.State == OtherQuestTask.EState.NOT_READY ? new Item(task.Item.id, 0) : task.Item );
		}

		CheckButtonActive(items);
	}
}
