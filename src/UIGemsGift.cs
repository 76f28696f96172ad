/*
 * A gift window showing an item icon, count and localized title; either button closes it, and
 * closing runs the callback passed to Init.
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class UIGemsGift : WindowBase
{
	public Image image;

	public Text count;

	public Text title;

	public Button GetRewardButton;

	public Button CloseButton;

	private event Action onCloseAction;

	public void Init(Action onClose, int giftId, int giftCount, string tag)
	{
		image.sprite = ItemDatabase.instance[giftId].icon;
		count.text = giftCount.ToString();
		title.text = tag.Localize();
		onCloseAction = onClose;
		this.Open();
	}

	public override void OnOpen()
	{
		GetRewardButton.onClick.AddListener(delegate
		{
			Close();
		});
		CloseButton.onClick.AddListener(delegate
		{
			Close();
		});
		base.OnOpen();
	}

	public override void OnClose()
	{
		// Removing the listeners added in OnOpen stops them piling up on reopen, and clearing the
		// callback makes it run once per Init.
		GetRewardButton.onClick.RemoveAllListeners();
		CloseButton.onClick.RemoveAllListeners();
		onCloseAction.Execute();
		onCloseAction = null;
		base.OnClose();
	}
}
