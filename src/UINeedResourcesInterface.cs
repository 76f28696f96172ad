/*
 * Payment prompt that lists items and a gem price. Set stores the decline callback and wires OK to
 * mark the payment accepted, run the accept callback and close. Any close without that acceptance
 * runs the decline callback instead.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Items;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class UINeedResourcesInterface : UINeedItem
{
	[SerializeField] private Text priceText;

	private bool _isAccepted;
	private Payment.EventHandler _onPayDeclined;


	protected override void Awake()
	{
		closeButton.onClick.AddListener(Close);
		onThisClosed += OnThisClosedMethod;
	}


	private void OnThisClosedMethod()
	{
		if (!_isAccepted && _onPayDeclined != null)
			_onPayDeclined();
	}

	public void Set(List<Item> items, int gems, Payment.EventHandler onPayAccepted, Payment.EventHandler onPayDeclined,
		StatisticTag pTag, GameObject pObj)
	{
		myObj = pObj;
		myTag = pTag;

		_isAccepted = false;
		_onPayDeclined = onPayDeclined;
		// A null list closes the window at once, with _isAccepted still false.
		if (items == null)
		{
			Close();
			return;
		}

		okButton.onClick.AddListener(() =>
		{
			_isAccepted = true;
			if (onPayAccepted != null) onPayAccepted();
			Close();
		});

		SetItems(items, pTag, pObj);
		priceText.text = gems.ToString();
	}
	/// <summary>
	/// Fills the rows without opening the window, unlike the buy-item variant.
	/// </summary>
	public override void SetItems(IList<Item> items, StatisticTag pTag, GameObject pObj)
	{
		myObj = pObj;
		myTag = pTag;

		var index = 0;

		itemsList.Clear();
		foreach (Item item in items)
			(itemsList.getElement(index++) as ClickableItemPrefab).Init(item.id, item.Count.ToString());
	}
}
