/*
 * One delivery ingredient: Init keeps the item for the image-button hint and shows Mark once the
 * player owns at least the required count, e.g. 4 owned of 3 needed, before the base class draws
 * the rest.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

public class DeliveryItemPrefab : ItemPrefab
{
	public GameObject Mark;

	[SerializeField]
	protected Button ImageButton;

	private Item Item;

	private void Awake()
	{
		if (ImageButton == null)
		{
			Debug.LogWarning("нет кнопки " + base.gameObject.name);
		}
		else
		{
			ImageButton.onClick.AddListener(delegate
			{
				GUIManager.Instance.GetWindow<UIItemHInt>().Init(Item);
			});
		}
	}

	public override void Init(Item component)
	{
		Item = component;
		int count = (int)component.Count;
		int ownedCount = Mimenia.SDK.Player.Current.Items.ItemCount(component.id);
		Mark.SetActive(ownedCount >= count);
		base.Init(component);
	}
}
