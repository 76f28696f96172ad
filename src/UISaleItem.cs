/*
 * Window that sells stored items or entities for coins. Init(Item) or Init(EntityData) selects
 * what is being sold and nulls the other choice. Up and Down move the quantity within 1..owned and
 * redraw the "selected/owned" label and the total price. SaleItem removes the goods, pays the
 * coins and closes. Button listeners are added in OnOpen and removed in OnClose, and closing
 * reopens the UINewStorage window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using System.Linq;
using Mimenia.SDK.Hosting;
using Mimenia.SDK.Media;
using Mimenia.SDK.Tools;
using Mimenia.SDK.GUI;
using Mimenia.SDK.BannerRouter;
using Mimenia.SDK.SocialPlatforms;
using Mimenia.SDK.Bonuses;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins.UWP;

public class UISaleItem : WindowBase
{
    [SerializeField]
    private Button saleButton;
    [SerializeField]
    private Image itemImage;
    [SerializeField]
    private Text itemForLoadText;
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Button upButton;
    [SerializeField]
    private Button downButton;
    [SerializeField]
    private Button closeButton;

    /// <summary>
    /// Static handle set in Awake. It points at the most recently awakened instance.
    /// </summary>
    public static UISaleItem Instance = null;

    private Item selectedItem;
    private EntityData selectedEntity;
    private int entityCount;

    /// <summary>
    /// Coin price of one entity, computed in Init(EntityData). Up, Down and SaleItem multiply it by
    /// entityCount.
    /// </summary>
    private Item priceItem;

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
    }

    public override void OnOpen()
    {
        saleButton.onClick.AddListener(SaleItem);
        upButton.onClick.AddListener(Up);
        downButton.onClick.AddListener(Down);
        closeButton.onClick.AddListener(() => Close());
    }

    public override void OnClose()
    {
        saleButton.onClick.RemoveAllListeners();
        upButton.onClick.RemoveAllListeners();
        downButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();

        // Closing always returns the player to the storage window.
        GUIManager.Instance.GetWindow<UINewStorage>().Open();
    }

    public void Init(Item item)
    {
        itemImage.sprite = item.Data.icon;

        double count = Player.Current.Items.ItemCount(item.id);
        // The default quantity is half the stack, rounded down, or 1 for a single item. For
        // example, 7 owned gives 3, 1 owned gives 1, and 0 owned gives 0.
        double forCount = (count == 1) ? 1 : Math.Truncate(count / 2);

        itemForLoadText.text = string.Format("{0}/{1}", forCount, count);
        priceText.text = (forCount * item.Data.BasicPrice).ToString();
        selectedEntity = null;
        selectedItem = item;
        // The passed Item's Count is overwritten with the sale quantity. SaleItem later hands this
        // same object to RemoveItem.
        selectedItem.Count = (int)forCount;
    }


    public void Init(EntityData entity)
    {
        itemImage.sprite = entity.icon;
        double count = Player.Current.Entities.GetEntitiesInStorage(entity.id).Count;
        // Entities always start at a quantity of 1, whatever the number in storage.
        double forCount = 1;
        itemForLoadText.text = string.Format("{0}/{1}", forCount, count);
        Item price = EntityHelper.SellPrice(entity);
        var coinsId = Player.Current.Items.Coins.id;
        // The sell price is converted to coins at 75%. An item price of 4 with BasicPrice 10 gives
        // (int)(4 × 10 × 0.75) = 30 coins each. A price of 10 coins gives (int)7.5 = 7.
        if (price.id != coinsId)
        {
            priceItem = new Item(coinsId, (int)((float)price.Data.BasicPrice * ((int)price.Count) * 0.75f));
        }
        else
        {
            priceItem = new Item(coinsId, (int)(((int)price.Count) * 0.75f));
        }
        priceText.text = (forCount * (int)priceItem.Count).ToString();
        selectedItem = null;
        selectedEntity = entity;
        entityCount = 1;
    }

    void Up()
    {
        if (selectedItem != null)
        {
            // The quantity is capped at the number currently owned, which is re-read on every
            // click.
            if (selectedItem.Count < Player.Current.Items.ItemCount(selectedItem.id))
            {
                selectedItem.Count++;
                itemForLoadText.text = string.Format("{0}/{1}", selectedItem.Count, Player.Current.Items.ItemCount(selectedItem.id));
                priceText.text = (selectedItem.Count * selectedItem.Data.BasicPrice).ToString();
            }
        }
        else if (selectedEntity != null)
        {
            var count = Player.Current.Entities.GetEntitiesInStorage(selectedEntity.id).Count;
            if (entityCount < count)
            {
                entityCount++;
                itemForLoadText.text = string.Format("{0}/{1}", entityCount, count);
                priceText.text = (entityCount * (int)priceItem.Count).ToString();
            }
        }
    }

    void Down()
    {
        if (selectedItem != null)
        {
            // The quantity never drops below 1 through this button.
            if (selectedItem.Count > 1)
            {
                selectedItem.Count--;
                itemForLoadText.text = string.Format("{0}/{1}", selectedItem.Count, Player.Current.Items.ItemCount(selectedItem.id));
                priceText.text = (selectedItem.Count * selectedItem.Data.BasicPrice).ToString();
            }
        }
        else if (selectedEntity != null)
        {
            var count = Player.Current.Entities.GetEntitiesInStorage(selectedEntity.id).Count;
            if (entityCount > 1)
            {
                entityCount--;
                itemForLoadText.text = string.Format("{0}/{1}", entityCount, count);
                priceText.text = (entityCount * (int)priceItem.Count).ToString();
            }
        }
    }

    private void SaleItem()
    {
        if (selectedItem != null)
        {
            Player.Current.Items.RemoveItem(selectedItem, this.gameObject, StatisticTag.StorageConversion);
            // Items pay Count × BasicPrice with no 75% factor, so the paid total matches the
            // priceText shown.
            Player.Current.Items.AddItem(Player.Current.Items.Coins.id, selectedItem.Count * selectedItem.Data.BasicPrice,
                this.gameObject, StatisticTag.StorageConversion);
        }
        else if (selectedEntity != null)
        {
            // Entities are removed one call per unit. The payout is entityCount times the
            // per-entity coin price.
            for (int i = 0; i < entityCount; i++)
            {
                Player.Current.Entities.RemoveEntityFromStorage(selectedEntity);
            }
            Player.Current.Items.AddItem(Player.Current.Items.Coins.id, entityCount * (int)priceItem.Count,
                    this.gameObject, StatisticTag.StorageConversion);
        }

        Close();
    }
}
