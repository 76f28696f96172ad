/*
 * Pet-taming prompt. Init shows the pet's image and localized name, copies the required items and
 * lists them as buyable entries. It also replaces the button handlers, so OK closes and pays with
 * the items while Close closes and reports a decline.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Items;

public class IPet : MonoBehaviour
{
	[SerializeField] public Sprite Image;
	[SerializeField] public string Name;
}

public class UITamePets : UINeedQuestItem
{
	[SerializeField] private Image petImage;
	[SerializeField] private Text petName;

	public UITamePets()
	{
	}

	public void Init(Sprite _petAvatar, string _petName, List<Item> _items, Payment.EventHandler onPayAccepted, Payment.EventHandler onPayDeclined)
	{
		petImage.sprite = _petAvatar;
		petName.text = Language.Get(_petName);

		okButton.onClick.RemoveAllListeners();
		okButton.onClick.AddListener(delegate { 
			Close();
			Payment.Pay(items, StatisticTag.MONSTER_FEED, onPayAccepted, onPayDeclined, gameObject); 
		});
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(delegate {
			Close();
			if (onPayDeclined != null) onPayDeclined();
		});

		// Copied into a new list, so later changes to the caller's list do not reach this window.
		items = new List<Item>();
		items.AddRange(_items);
		RefreshItems();

		CheckButtonActive(items);
	}

	void RefreshItems()
	{
		var itterator = 0;
		itemsList.Clear();
		foreach(Item item in items)
		{ 
			(itemsList.getElement(itterator++) as BuyItemPrefab).Init(item, RefreshItems, StatisticTag.MONSTER_FEED, gameObject);
		}
	}

	public override void OkButtonClick()
	{
		Payment.Pay(items, StatisticTag.MONSTER_FEED, null, null, gameObject);
	}
}
