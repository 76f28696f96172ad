using Mimenia.SDK.Plugins;
using UnityEngine;

namespace Mimenia.SDK.Items
{
	/// <summary>
	/// An item lying on the map; a tap gives it to the current player and removes it. When the
	/// storage is full it stays, and the storage upgrade is offered.
	/// </summary>
	public class ItemObject : MonoBehaviour, IClickable
	{
		public Item Item;

		public static ItemObject Create(Item _item, Vector3 _position)
		{
			var go = new GameObject("drop_" + _item.name);
			go.transform.position = _position;
			var renderer = go.AddComponent<SpriteRenderer>();
			if (_item.Data != null)
				renderer.sprite = _item.Data.icon;
			var result = go.AddComponent<ItemObject>();
			result.Item = new Item(_item);
			return result;
		}

		public void OnTap()
		{
			if (Item == null || Player.Current == null)
				return;
			if (!Player.Current.Items.AddItem(Item, gameObject, StatisticTag.Bonus, ProcessMethod.Reject, DisplayType.Drop))
			{
				UIExtendStorageInterface.Show();
				return;
			}
			Item = null;
			Destroy(gameObject);
		}
	}
}
