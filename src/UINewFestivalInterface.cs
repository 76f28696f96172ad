/*
 * A festival trade window with four export slots, filled through AddItem, and an import list
 * supplied by the festival manager. Refresh trims each slot to what the player owns, empties slots
 * with none, redraws both lists, and shows the wait time and re-roll price. Sending an order
 * closes the window and resets the slots only if the sale succeeds. While open, a coroutine counts
 * down each second to the next restock hour and refreshes when the player's restock time is
 * reached. Spending items shrinks the matching slots. If the festival is unavailable, opening
 * shows the progress window instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

public class UINewFestivalInterface : WindowBase
{
    [SerializeField] private Button closeButton;
	[SerializeField] private GUIList itemsExport;
	[SerializeField] private Text timeExport;
	[SerializeField] private GUIList itemsImport;
	[SerializeField] private Text timeImport;
    [SerializeField] private Button sendOrder;
    [SerializeField] private Button ResetItemsButton;
	[SerializeField] private Text SpeedPrice;
	
    [SerializeField] Animator mob;

    public static UINewFestivalInterface Instance;

	private Item[] exportItemArray = new Item[4];
	
	/// <summary>
	/// Builds a fresh list of the filled slots on every read.
	/// </summary>
	private List<Item> exportItemList => new List<Item>(exportItemArray.Where(x=> x != null).ToList());

	private void SendOrder()
	{
        if (FestivalManager.Instance.Sell(exportItemList,false))
		{
			Close();
			exportItemArray = new Item[4];
		}
	}

    private void TryReRoll()
    {
        Payment.Pay(new Item(Player.Current.Items.Gems.id, FestivalManager.Instance.SpeedPrice), StatisticTag.ReRollFestItems, DoReRoll, null, Festival.Instance.ViewGameObject);
    }
    private void DoReRoll()
    {
        FestivalManager.Instance.GenerateItems();
        Refresh();
    }

	public void AddItem(Item item, int index)
	{
		exportItemArray[index] = item;
		Open();
	}

	/// <summary>
	/// True only when exactly one slot holds this id; zero or several matching slots give false.
	/// </summary>
	public bool IsOneInList(Item pItem)
	{
		var count = 0;
		foreach (var item in exportItemArray)
		{
			if (item != null && pItem.id == item.id)
			{
				count++;
			}
		}

		return count == 1;
	}
	
	public int ItemInListCount(Item pItem)
	{
		var count = 0;
		foreach (var item in exportItemArray)
		{
			if (item != null && pItem.id == item.id)
			{
				count += (int)item.Count;
			}
		}

		return count;
	}

    protected override bool TryOpen()
    {
		if (FestivalManager.Instance.IsAvailable)
		{
			Refresh();
			return true;
		}
		else
		{
			WindowBase.Open<UIProgressFestival>(Festival.Instance);
			return false;
		}
    }

	public IEnumerator RefreshImport(int closestHour)
	{
		WaitForSeconds sec = new WaitForSeconds(1);

		while (true)
		{
			var nextHour = Clocks.GetClosestHour(FestivalManager.Instance.RestockHours);
			DateTime nextTime = new DateTime();

			// At 14:20 with next hour 18 the target is 18:00 today; with next hour 9, or 14
			// itself, it is that hour tomorrow.
			if (nextHour > DateTime.Now.Hour)
			{
				nextTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month,
					DateTime.Now.Day, nextHour, 0, 0);
			}
			else
			{
				nextTime = DateTime.Today.AddDays(1).AddHours(nextHour);
			}

			timeImport.text = Clocks.SecToTime((float)(nextTime - DateTime.Now).TotalSeconds); 
			if (Player.Current.IsTimeReachedNow(closestHour))
			{
				yield return sec;
				Refresh();
			}
			
			yield return sec;
		}
	}
	
	private void Refresh()
	{
		// EXPORT

		int index = 0;
        for (int i = index; i < exportItemArray.Length; i++)
        {
			int id = exportItemArray[i] == null ? -1 : exportItemArray[i].id;
			// An id of 0 or below is treated as an empty slot.
			int count = id > 0 ? Player.Current.Items.ItemCount(id) : 0;
			FestivalBoxItem item = (FestivalBoxItem)itemsExport.getElement(i);

			if (exportItemArray[i] == null || count <= 0)
			{
				item.ShowEmpty();
				exportItemArray[i] = null;
				continue;
			}

			// A slot asking for 10 while the player owns 6 is cut to 6.
			if (exportItemArray[i].Count > count)
			{
				exportItemArray[i] = new Item(id, count);
			}

			item.ShowItem(exportItemArray[i]);
        }
		
		// IMPORT

		itemsImport.Clear();
		index = 0;
		foreach (var item in FestivalManager.Instance.Items)
		{
			FestivalSellBoxItem prefab = (FestivalSellBoxItem)itemsImport.getElement(index);
			prefab.ShowItem(item);
			index++;
		}

		float time = FestivalManager.Instance.GetWaitTime(exportItemList);
		timeExport.text = Clocks.SecToTime(time);
		timeExport.transform.parent.gameObject.SetActive(exportItemList.Count > 0);
		SpeedPrice.text = FestivalManager.Instance.SpeedPrice.ToString();
	}

    public override void OnOpen()
    {
        closeButton.onClick.AddListener(() =>
		{
			this.Close();
		});
		sendOrder.onClick.AddListener(SendOrder);
        ResetItemsButton.onClick.AddListener(TryReRoll);
		Player.Current.Items.ItemsUpdatedEvent += ItemUpdate;
		mob.speed = 0.4f;
		
		int closestHour = Clocks.GetClosestHour(FestivalManager.Instance.RestockHours);
		
		if (FestivalManager.Instance.IsAvailable)
			StartCoroutine(RefreshImport(closestHour));
    }

	private void ItemUpdate(int pId, int pCount, StatisticTag pStatisticTag)
	{
		// Only losses are handled; the spent amount is taken from matching slots in order, so
		// spending 7 with slots of 5 and 4 clears the first and leaves 2 in the second.
		if (pCount < 0)
		{
			int count = -(pCount);

			for (var i = 0; i < exportItemArray.Length; i++)
			{
				var item = exportItemArray[i];
				
				if (item != null && item.id == pId && count > 0)
				{
					if (item.Count > count)
					{
						var value = (int)item.Count;
						exportItemArray[i] = new Item(item.id, value - count);
						count -= value;
					}
					else
					{
						count -= (int)(item.Count);
						exportItemArray[i] = null;
					}
				}
			}	
		}
	}

    public override void OnClose()
    {
        // Stops the restock countdown started in OnOpen; the listeners and event added on open are
        // removed here.
        StopAllCoroutines();
        sendOrder.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();
		ResetItemsButton.onClick.RemoveAllListeners();
		Player.Current.Items.ItemsUpdatedEvent -= ItemUpdate;
	}

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
    }
}
