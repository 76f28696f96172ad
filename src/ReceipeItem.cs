/*
 * Shows one ingredient slot of a recipe. It shows either an item icon or an empty label. Releasing
 * the pointer on a filled slot reports the slot's index to OnReceipeItemClear and then empties the
 * slot.
 */
using Mimenia.SDK;
using Mimenia.SDK.Items;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ReceipeItem : ItemPrefab, IPointerUpHandler
{
    [SerializeField]
    private Text EmptyText;

    private Item item;

    public Action<int> OnReceipeItemClear;

    public void RefreshItem(Item _item = null)
    {
        item = _item;
        // A null item shows the empty label and hides the icon. Only a real item sets the sprite.
        EmptyText.gameObject.SetActive(item == null);
        image.enabled = item != null;
        if (item == null)
        {
            return;
        }
        SetImage(item.Data.icon);
    }

    public bool IsEmpty()
    {
        return item == null;
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (item != null && OnReceipeItemClear != null)
        {
            OnReceipeItemClear(index);
        }
        // The slot is cleared on every release, even with no listener attached or when it is
        // already empty.
        RefreshItem(null);
    }
}
