/*
 * Opens the gift window through the window manager and stores the given gift items on it; Show is
 * the static entry point.
 */
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using System.Collections.Generic;

public class UIGiftInterface : WindowBase
{
	[SerializeField]
	Animator giftAnim;
	[SerializeField]
	GUIList items;

	protected IList<Item> gifts;

    private void Set(IList<Item> gifts)
    {
        Open();
        this.gifts = gifts;

    }

    public static void Show(IList<Item> gifts) {
	    GUIManager.Instance.GetWindow<UIGiftInterface>().Set(gifts);
    }
}
