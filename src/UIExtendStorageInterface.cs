/*
 * Window that offers a larger storage: it shows current fill against size, the size after the
 * upgrade, and the upgrade price as item cells. Opening runs LoadItems. The extend button closes
 * the window and calls TryUpgrade; if that fails, the price goes to Payment.PurchaseShortage with
 * ExtendStorage to try again, Close as the other callback, and the storage building's view object.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 618

public class UIExtendStorageInterface : WindowBase
{
    [SerializeField] private Button closeButton;
    [SerializeField] private Button extendButton;
    [SerializeField] private Image extendButtonTick;
    [SerializeField] private StorageProgressBar progressBar;
    [SerializeField] private Text text;
    [SerializeField] private GUIList items;
    
    private const string locale_key = "increase_space";
    

    protected override void Awake()
    {
        closeButton.onClick.AddListener(CloseWindow);
        extendButton.onClick.AddListener(ExtendStorageButton);
        base.Awake();
    }

    private void CloseWindow()
    {
        Close();
    }

    private void ExtendStorageButton()
    {
        Close();
        ExtendStorage();
    }

    private GameObject storage
    {
        get
        {
            // Null when the player has no entity named "Storage".
            var entity = Player.Current.Entities.GetEntity("Storage");
            return entity == null ? null : entity.ViewGameObject;
        }
    }

    void ExtendStorage()
    {
        if (!Player.Current.Items.TryUpgrade())
            Payment.PurchaseShortage(
                Player.Current.Items.UpgradePrice(),
                Mimenia.SDK.Plugins.StatisticTag.SLOTBUY, ExtendStorage, Close, storage);
    }

    void ShowBank()
    {
        UIBank.ShowGem(Mimenia.SDK.Plugins.StatisticTag.SLOTBUY);
    }

    public static void Show()
    {
        GUIManager.Instance.GetWindow<UIExtendStorageInterface>().Open();
    }

    /// <summary>
    /// Ticks the extend button only if the player holds at least the needed count of every price
    /// item; an empty list leaves it ticked.
    /// </summary>
    void CheckTick(IList needs)
    {
        bool enable = true;
        foreach (Item item in needs)
        {
            var countNeed = (int)item.Count;
            var countPlayer = Player.Current.Items.ItemCount(item.id);
            enable &= countNeed <= countPlayer;
        }

        extendButtonTick.enabled = enable;
    }

    void LoadItems(bool open = false)
    {
        if (open)
            Open();

        progressBar.calcProgress(Player.Current.Items.StorageItemsCount(), Player.Current.Items.Size);

        
        // The localized text and the next size, joined by a space.
        text.text = Language.Get(locale_key) + " " + Player.Current.Items.NextSize;
        int i = 0;
        // One BuyItemPrefab cell per price item, in order; each cell's callback runs
        // LoadItems(true), which opens the window and refills it.
        foreach (Item item in Player.Current.Items.UpgradePrice())
        {
            (items.getElement(i, true) as BuyItemPrefab).Init(item, () => { LoadItems(true); }, Mimenia.SDK.Plugins.StatisticTag.SLOTBUY, storage);
            i++;
        }
    }


    public override void OnOpen()
    {
        LoadItems();
    }
}
