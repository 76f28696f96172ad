/*
 * Repair window for the delivery. Show fetches the shared window, and Set stores the upgrade
 * callback before filling the items, which opens the window if it is closed. OK runs that callback
 * and then closes. The texts come from the repair-delivery locale keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Items;
using Mimenia.SDK.GUI;

public class UIRepairDelivery : UINeedBuyItemWithPicture
{
	private Action _onUpgrade;

	public UIRepairDelivery()
	{
	}

	public static void Show(IList<Item> items, Action onUpgrade, StatisticTag pTag, GameObject pObj)
	{
		GUIManager.Instance.GetWindow<UIRepairDelivery>().Set(items, onUpgrade, pTag, pObj);
	}

	void Set(IList<Item> items, Action onUpgrade, StatisticTag pTag, GameObject pObj)
	{
		_onUpgrade = onUpgrade;
		SetItems(items, pTag, pObj);
	}

	public override void OkButtonClick()
	{
		if (_onUpgrade != null)
			_onUpgrade();
		Close();
	}

	protected override string LocaleKeyDescription()
	{
		return "repair_delivery_text";
	}

	protected override string LocaleKeyTitle()
	{
		return "repair_delivery";
	}
}
