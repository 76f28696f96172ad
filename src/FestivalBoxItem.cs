/*
 * Shows one festival box slot in one of three states: empty, holding an item with its sell price,
 * or holding coins. A tap does different things per state. An empty slot opens storage for this
 * index. Coins are collected and the slot is cleared. Any other item opens the load-goods window
 * for the same index.
 */
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FestivalBoxItem : GUIItem, IPointerClickHandler
{
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Text emptyText;
    [SerializeField]
    private Text itemCountText;
    [SerializeField]
    private Image itemIcon;
    [SerializeField]
    private Item _myItem;
    public void ShowEmpty()
    {
        priceText.transform.parent.gameObject.SetActive(false);
        emptyText.enabled = true;
        itemIcon.enabled = false;
        itemCountText.enabled = false;
        // Clearing the item makes the next tap open storage instead of acting on a stale item.
        _myItem = null;
    }
    public void ShowItem(Item item)
    {
        priceText.transform.parent.gameObject.SetActive(true);
        priceText.text = FestivalManager.Instance.GetSellPrice(item).Count.ToString();
        emptyText.enabled = false;
        itemIcon.enabled = true;
        itemIcon.sprite = item.Data.icon;
        itemCountText.enabled = true;
        itemCountText.text = "x" + item.Count;
        _myItem = item;
    }

    public void ShowCoin(Item item)
    {
        priceText.transform.parent.gameObject.SetActive(true);
        // The displayed value is the largest of 1, the rounded 90% basic price times the count,
        // and the count itself. For example, BasicPrice 10 and Count 5 give max(1, 45, 5) = 45.
        priceText.text = Mathf.Max(1, Mathf.RoundToInt(item.Data.BasicPrice * 0.9f * (int)item.Count), (int)item.Count).ToString();
        emptyText.enabled = false;
        itemIcon.enabled = true;
        itemIcon.sprite = item.Data.icon;
        itemCountText.enabled = false;
        _myItem = item;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_myItem == null)
        {
            UINewStorage.Show(index);
        }
        else
        {
            // Coins are recognised by matching the player's coin item id, not by the way the slot
            // was shown.
            if (_myItem.id == Mimenia.SDK.Player.Current.Items.Coins.id)
            {
                FestivalManager.Instance.GetReward(_myItem);
                ShowEmpty();
            }
            else
            {
                UILoadGoods.Show(_myItem, index, true);
            }
        }
    }
}
