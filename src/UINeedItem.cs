/*
 * Base window that lists required items by id and count. OnOpen attaches the button listeners and
 * OnClose removes all of them, so each opening starts from a fresh set. Show opens the window
 * before filling it, then adds one more OK listener that closes the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Items;
using Mimenia.SDK.GUI;

public class UINeedItem : WindowBase
{
	[SerializeField] protected UnityEngine.UI.Button closeButton;
	[SerializeField] protected UnityEngine.UI.Button okButton;
	[SerializeField] protected GUIList itemsList;

	protected StatisticTag myTag;
	protected GameObject myObj;

	public UINeedItem()
	{
	}

	public virtual void SetItems(IList<Item> items, StatisticTag pTag, GameObject pObj)
	{
		var index = 0;

		itemsList.Clear();
		foreach(Item item in items)
		{
			(itemsList.getElement(index++) as ClickableItemPrefab).Init(item.id, item.Count.ToString());
		}
	}

	public virtual void OkButtonClick()
	{
	}

	public override void OnOpen()
	{
		closeButton.onClick.AddListener(() => { Close(); });

		okButton.onClick.AddListener(OkButtonClick);
	}

	public override void OnClose()
	{
		closeButton.onClick.RemoveAllListeners();
		okButton.onClick.RemoveAllListeners();
	}

	public static void Show(IList<Item> items, string titleText, StatisticTag pTag, GameObject pObj)
	{
		var wnd = GUIManager.Instance.GetWindow<UINeedItem>();
		wnd.Open();
		wnd.SetItems(items, pTag, pObj);

		// This listener is added after Open, so it sits beside the OnOpen listeners and is dropped
		// by the next OnClose.
		wnd.okButton.onClick.AddListener(delegate()
		{
			wnd.Close();
		});
	}

}
