/*
 * A drag item marked by ownership: Discolor gets true when the player owns any of the item, and
 * the ruby image shows only when they own none.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorDragItem : DragItemPrefab
{
	[SerializeField]
	private Image ruby;

	public override void Init(int id)
	{
		myId = id;
		image.sprite = ItemDatabase.instance[id].icon;
		Discolor(Mimenia.SDK.Player.Current.Items.ItemCount(id) != 0);
		ruby.enabled = Mimenia.SDK.Player.Current.Items.ItemCount(id) == 0;
	}

	public override void Init(int id, int count, int need, bool _showHint = false)
	{
		Active = true;
		Discolor(Mimenia.SDK.Player.Current.Items.ItemCount(id) != 0);
		ruby.enabled = Mimenia.SDK.Player.Current.Items.ItemCount(id) == 0;
		base.Init(id, count, need);
	}
}
