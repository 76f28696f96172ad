/*
 * Shows one festival stall item the player can buy. A tap calls FestivalManager.Buy. When the
 * purchase succeeds, the slot switches to a greyed-out icon with a check mark and stops responding
 * to taps.
 */
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FestivalSellBoxItem : GUIItem, IPointerClickHandler
{
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Text itemCountText;
    [SerializeField]
    private Image itemIcon;
    [SerializeField]
    private Image okIcon;

    private FestivalManager.ItemFlagged _myItem;
    public void ShowEmpty(Sprite itemSprite)
    {
        priceText.transform.parent.gameObject.SetActive(false);
        itemIcon.sprite = itemSprite;
        // The greyed icon keeps the item's sprite so the player still sees what was bought.
        itemIcon.material = Materials.Get(MaterialType.Grayscale);
        okIcon.enabled = true;
        itemCountText.enabled = false;
        // Clearing the item makes OnPointerClick return at once, so a bought slot cannot be bought
        // twice.
        _myItem = null;
    }
    public void ShowItem(FestivalManager.ItemFlagged item)
    {
        // Items already flagged as bought go straight to the empty view, which uses their own
        // icon.
        if (item.IsBought)
        {
            ShowEmpty(item.Data.icon);
            return;
        }
        priceText.transform.parent.gameObject.SetActive(true);
        priceText.text = FestivalManager.Instance.GetBuyPrice(item).Count.ToString();
        itemIcon.material = null;
        itemIcon.sprite = item.Data.icon;
        okIcon.enabled = false;
        _myItem = item;
        itemCountText.enabled = true;
        itemCountText.text = "x" + item.Count;
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (_myItem == null)
        {
            return;
        }
        // The slot changes only when Buy reports success. On failure it keeps its item and price.
        if (FestivalManager.Instance.Buy(_myItem, false))
        {
            ShowEmpty(_myItem.Data.icon);
        }
    }
}
