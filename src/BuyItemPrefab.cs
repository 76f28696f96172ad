/*
 * Shows one required item with an owned/needed counter and, when the player has too few, a buy
 * button priced in gems for the shortfall. Init stores the item, refresh callback, statistic tag
 * and object, sets the icon and calls CheckEnough, which rebuilds the counter, the tick and the
 * button. A purchase goes through Payment.PurchaseShortage and then runs the stored refresh
 * callback so the parent can redraw.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using UnityEngine;
using UnityEngine.UI;

public class BuyItemPrefab : ItemPrefab
{
	[SerializeField]
	protected Text price;

	[SerializeField]
	protected Button buyItemButton;

	[SerializeField]
	protected UnityEngine.UI.Image okImage;

	protected Item myItem;

	protected int gemPrice;

	protected Action refreshParent;

	[SerializeField]
	protected Button ImageButton;

	private StatisticTag myTag;

	private GameObject myObject;

	private void Awake()
	{
		if (ImageButton == null)
		{
			Debug.LogWarning("нет кнопки " + base.gameObject.name);
		}
		else
		{
			// The hint reads myItem at click time, so it shows whatever item Init stored last.
			ImageButton.onClick.AddListener(delegate
			{
				GUIManager.Instance.GetWindow<UIItemHInt>().Init(myItem);
			});
		}
	}

	protected void BuyItem()
	{
		Payment.PurchaseShortage(new List<Item>
		{
			myItem
		}, myTag, delegate
		{
			refreshParent.Execute();
		}, null, myObject);
	}

	protected virtual void CheckEnough()
	{
		int need = (int)myItem.Count;
		int owned = Mimenia.SDK.Player.Current.Items.ItemCount(myItem.id);
		bool enough = need <= owned;
		countText.color = ((!enough) ? BadColor : GoodColor);
		// Large totals drop the owned part: 9000 owned and 2000 needed sum to 11000, so only
		// "2000" shows, while 3 owned of 5 needed shows "3/5".
		if (owned + need > 10000)
		{
			countText.text = need.ToString();
		}
		else
		{
			countText.text = owned + "/" + need;
		}
		okImage.enabled = enough;
		buyItemButton.transform.parent.gameObject.SetActive(!enough);
		if (!enough)
		{
			// Clearing first keeps a single BuyItem handler when CheckEnough runs again.
			buyItemButton.onClick.RemoveAllListeners();
			buyItemButton.onClick.AddListener(BuyItem);
			// Only the missing count is priced: 5 needed with 3 owned prices an item of 2.
			gemPrice = Payment.GetHardPrice(new Item(myItem.id, need - owned));
			price.text = gemPrice.ToString();
		}
	}

	public virtual void Init(Item item, Action refresh, StatisticTag pStatisticTag, GameObject pObj)
	{
		myObject = pObj;
		myTag = pStatisticTag;
		refreshParent = refresh;
		myItem = item;
		image.sprite = ItemDatabase.instance[item.id].icon;
		CheckEnough();
	}

	public virtual void Init(QuestInfo quest, Item item, Action<QuestInfo> refresh, StatisticTag pStatisticTag, GameObject pObj)
	{
		myObject = pObj;
		myTag = pStatisticTag;
	}
}
