/*
 * Repair window for the festival. Show fetches the shared window, and Set stores the upgrade
 * callback before filling the items, which opens the window if it is closed. OK runs the callback
 * and then closes. The title and description use the repair-festival locale keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Items;
using Mimenia.SDK.GUI;

public class UIRepairFestival : UINeedBuyItemWithPicture
{
	private Action _onUpgrade;

	public UIRepairFestival()
	{
	}

	public static void Show(IList<Item> items, Action onUpgrade, StatisticTag pTag, GameObject pObj)
	{
		GUIManager.Instance.GetWindow<UIRepairFestival>().Set(items, onUpgrade, pTag, pObj);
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
		return "repair_festival_text";
	}

	protected override string LocaleKeyTitle()
	{
		return "repair_festival";
	}
}
