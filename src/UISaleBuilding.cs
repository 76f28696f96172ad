/*
 * Sell-confirmation window built on the storage window. Init works out a coin price at 75 percent
 * of the entity's sell price, adds the fence price for a fenced house, and shows the price with
 * the entity icon. The base class then opens the window and binds the buttons. OK closes the
 * window, resets the main interface, deletes a house's fence and sells the entity for the stored
 * price. An extra close button is bound on open and cleared on close.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using static Mimenia.SDK.Player;
using Mimenia.SDK.Road;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UISaleBuilding : UIMoveBuildingsInStorage
{
    [SerializeField]
    protected Image priceIcon;
    [SerializeField]
    protected Text priceText;
    [SerializeField]
    protected Button closeButton;
    /// <summary>
    /// Holds the price computed by the last Init, which OkButtonClick uses, so Init must run before
    /// OK.
    /// </summary>
    private Item priceItem;
    public static void Show(EntityBase entity)
    {
        GUIManager.Instance.GetWindow<UISaleBuilding>().Init(entity);
    }

    public override void Init(EntityBase entity)
    {
        bool producerOrHouse = entity.EntityData.Category == EntityCategory.Factory ||
                    entity.EntityData.Category == EntityCategory.Farm ||
                    entity.EntityData.Category == EntityCategory.House ||
                    entity.EntityData.Category == EntityCategory.SpechialFactory;
        // For factories, farms, houses and special factories, pending path changes are cancelled
        // before the sale is set up.
        if (producerOrHouse) Path.Instance.CancelChanges();
        Item fencePrice = null;
        if (entity.EntityData.Category == EntityCategory.House && HouseFenceBuilder.Instance.FenceExists(entity.ID))
        {
            // The fence is rebuilt before its price is read.
            HouseFenceBuilder.Instance.ReBuild(entity.ID);
            fencePrice = HouseFenceBuilder.Instance.GetFencePrice(entity.ID);
        }
        Item sellPrice = EntityHelper.SellPrice(entity.EntityData);
        int coinsId = Current.Items.Coins.id;
        // A price already in coins is scaled by 0.75 and truncated; for example, 5 coins gives 3.
        // A price in another item is converted as count times that item's BasicPrice times 0.75;
        // for example, 3 items at BasicPrice 40 give 90 coins.
        priceItem = sellPrice.id != coinsId ? new Item(coinsId, (int)(sellPrice.Data.BasicPrice * (int)sellPrice.Count * 0.75f)) : new Item(coinsId, (int)((int)sellPrice.Count * 0.75f));
        // The fence price is converted by the same rule and added to the sale price with Item's +
        // operator.
        if (fencePrice != null) priceItem += fencePrice.id != coinsId ? new Item(coinsId, (int)(fencePrice.Data.BasicPrice * (int)fencePrice.Count * 0.75f)) : new Item(coinsId, (int)((int)fencePrice.Count * 0.75f));
        priceIcon.sprite = priceItem.Data.icon;
        priceText.text = priceItem.Count.ToString();
        houseIcon.sprite = entity.EntityData.icon;
        // Called last so the price and icons are set before the base opens the window and binds OK
        // to this override.
        base.Init(entity);
    }

    public override void OkButtonClick(EntityBase entity)
    {
        // The window is closed before the fence is deleted and the sale is made.
        Close();
        UIMainInterface.MainInterface.StartCoroutine(UIMainInterface.MainInterface.ResetObject(false));
        if (entity.EntityData.Category == EntityCategory.House)
        {
            HouseFenceBuilder.Instance.DeleteFence(entity.ID);
        }
        Current.Entities.SaleEntity(entity, priceItem, false);
    }

    public override void OnOpen()
    {
        closeButton.onClick.AddListener(() =>
        {
            Close();
        });
        base.OnOpen();
    }

    public override void OnClose()
    {
        closeButton.onClick.RemoveAllListeners();
        base.OnClose();
    }
}
