/*
 * Charges prices from the current player's items. Gem prices are taken directly, and a gem
 * shortfall opens the gem bank. For other prices the shortage is computed: with none the items are
 * removed, if coins alone are short the coin bank opens, and otherwise a need-resources window
 * offers to cover the shortage in gems. PurchaseShortage offers the same gem deal but adds the
 * missing items instead of spending the price. Every gem spend goes through DoPay, which raises
 * DidPaid for half a second using a coroutine on the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.GUI;

public static class Payment
{
    public delegate void EventHandler();

    /// <summary>
    /// The running timeout coroutine, restarted on each gem payment.
    /// </summary>
    private static Coroutine payment;
    private static GUIManager gui => GUIManager.Instance;
    /// <summary>
    /// True for 0.5 s after a gem spend; a new spend restarts the timer instead of stacking.
    /// </summary>
    public static bool DidPaid { get; private set; }

    private static void DoPay()
    {
        DidPaid = true;

        // The old timer is stopped so only the latest payment's countdown clears DidPaid.
        if (payment != null)
        {
            Player.Current.StopCoroutine(payment);
        }
        payment = Player.Current.StartCoroutine(PayTimeout());
    }

    private static IEnumerator PayTimeout()
    {
        yield return new WaitForSeconds(0.5f);
        DidPaid = false;

        payment = null;
    }

    public static void Pay(Item item, StatisticTag pStatisticTag, EventHandler payAcceptedFunc, EventHandler payDeclinedFunc = null, GameObject targetObject = null)
    {
        // A gem item is charged directly; if it can't be removed, the gem bank opens and the
        // decline callback fires.
        if (item.id == Player.Current.Items.Gems.id)
        {
            var items = new List<Item>() { item };
            if (Player.Current.Items.CanRemoveItems(items, 1))
            {
                Player.Current.Items.RemoveItems(items, targetObject, pStatisticTag);
                DoPay();
                payAcceptedFunc?.Invoke();
            }
            else
            {
                UIBank.ShowGem(pStatisticTag);
                payDeclinedFunc?.Invoke();
            }
        }
        else
        {
            // Any other item goes through the list overload as a one-element price.
            var price = new List<Item>() { item };
            Pay(price, pStatisticTag, payAcceptedFunc, payDeclinedFunc, targetObject);
        }
    }

    public static void Pay(IList<Item> price, StatisticTag pStatisticTag, EventHandler payAcceptedFunc, EventHandler payDeclinedFunc = null, GameObject targetObject = null)
    {
        // A price of exactly one gem item takes the direct path and never opens the shortage
        // window.
        if (price.Count == 1 && price[0].id == Player.Current.Items.Gems.id)
        {
            var item = price[0];

            if (Player.Current.Items.CanRemoveItems(new List<Item>() { item }, 1))
            {
                Player.Current.Items.RemoveItems(new List<Item>() { item }, targetObject, pStatisticTag);
                DoPay();
                payAcceptedFunc?.Invoke();
            }
            else
            {
                UIBank.ShowGem(pStatisticTag);
                payDeclinedFunc?.Invoke();
            }
            return;
        }

        // Lists only items held in too small a number, e.g. a price of 10 wood with 7 owned gives
        // 3 wood.
        List<Item> resShortage = GetResourceShortage(price);
        if (resShortage.Count == 0)
        {
            Player.Current.Items.RemoveItems(price, targetObject, pStatisticTag);
            payAcceptedFunc?.Invoke();
        }
        else
        {
            var needResources = gui.GetWindow<UINeedResourcesInterface>();
            var gemPrice = GetHardPrice(resShortage);

            // When coins are the only shortfall, no gem offer is made: the decline callback fires
            // and the coin bank opens.
            if (resShortage.Count == 1 && resShortage.First().id == Player.Current.Items.Coins.id)
            {
                payDeclinedFunc?.Invoke();
                UIBank.ShowCoin(pStatisticTag);
                return;
            }

            var gemId = Player.Current.Items.Gems.id;
            // The gem cost is fixed when the window opens, and accepting charges exactly that
            // amount.
            var gemConsumption = new List<Item>() { new Item(gemId, gemPrice) };
            needResources.Set(resShortage, gemPrice, () =>
            {
                if (Player.Current.Items.CanRemoveItems(gemConsumption, 1))
                {
                    DoPay();
                    Player.Current.Items.RemoveItems(gemConsumption, targetObject, pStatisticTag);
                    // Owned items are removed up to the price, since the gems covered the missing
                    // part.
                    RemoveItems(price, targetObject, pStatisticTag);
                    needResources.Close();
                    payAcceptedFunc?.Invoke();
                }
                else
                {
                    UIBank.ShowGem(pStatisticTag);
                    payDeclinedFunc?.Invoke();
                }
            }, payDeclinedFunc, pStatisticTag, targetObject);
            needResources.Open();
        }
    }

    public static void PurchaseShortage(List<Item> items, StatisticTag pStatisticTag, EventHandler payAcceptedFunc, EventHandler payDeclinedFunc, GameObject obj)
    {
        List<Item> resShortage = GetResourceShortage(items);
        if (resShortage.Count == 0)
        {
            payAcceptedFunc?.Invoke();
        }
        else
        {
            UINeedResourcesInterface needResources = gui.GetWindow<UINeedResourcesInterface>();
            var gemPrice = GetHardPrice(resShortage);

            needResources.Set(resShortage, gemPrice, () =>
            {
                var gemId = Player.Current.Items.Gems.id;
                var gemConsumption = new List<Item>() { new Item(gemId, gemPrice) };
                if (Player.Current.Items.CanRemoveItems(gemConsumption, 1))
                {
                    DoPay();
                    Player.Current.Items.RemoveItems(gemConsumption, obj, pStatisticTag);
                    // The bought shortage is added silently, and the original items are not
                    // removed here.
                    Player.Current.Items.AddItems(resShortage, null, pStatisticTag, ProcessMethod.NoCheck, DisplayType.Hidden);
                    needResources.Close();
                    payAcceptedFunc?.Invoke();
                }
                else
                {
                    UIBank.ShowGem(pStatisticTag);
                    payDeclinedFunc?.Invoke();
                }
            }, payDeclinedFunc, pStatisticTag, obj);
            needResources.Open();
        }
    }

    static List<Item> GetResourceShortage(IList<Item> price)
    {
        List<Item> resShortage = new List<Item>();
        foreach (var resourcePrice in price)
        {
            // A positive difference is the missing amount; zero or negative means enough is held.
            int itemCountDiff = (int)resourcePrice.Count - Player.Current.Items.ItemCount(resourcePrice.id);

            if (itemCountDiff > 0)
            {
                resShortage.Add(new Item(resourcePrice.id, itemCountDiff));
            }
        }

        return resShortage;
    }

    public static int GetHardPrice(List<Item> items)
    {
        int gemPrice = 0;
        foreach (Item item in items)
        {
            gemPrice += GetHardPrice(item);
        }

        return gemPrice;
    }

    public static int GetHardPrice(Item item)
    {
        // A null item or one without data costs 0 gems.
        if (item == null || item.Data == null)
        {
            return 0;
        }

        // Tools cost one gem per unit.
        if (item.Category == ItemCategory.Tool)
        {
            return (int)item.Count;
        }

        // Coin value (count × BasicPrice) is converted by GamePricing.CoinPrice, and categories
        // after Decor cost at least one gem per unit; the higher value wins, e.g. 3 such units
        // cost at least 3 gems.
        var baseCoinPrice = (int)item.Count * item.Data.BasicPrice;
        int priceInGems = 0;
        if (item.Category > ItemCategory.Decor)
        {
            priceInGems = (int)item.Count;
        }

        return Mathf.Max(GamePricing.CoinPrice(baseCoinPrice), priceInGems);
    }

    /// <summary>
    /// Gem cost of only the missing part of a price.
    /// </summary>
    public static int GetShortageHardPrice(List<Item> items)
    {
        var resShortage = GetResourceShortage(items);
        return GetHardPrice(resShortage);
    }

    static void RemoveItems(IList<Item> items, GameObject pObj, StatisticTag pStatisticTag)
    {
        foreach (var resourcePrice in items)
        {
            // With a price of 5 and 8 owned, 5 are removed; with 2 owned, all 2 are removed.
            int itemCountDiff = (int)resourcePrice.Count - Player.Current.Items.ItemCount(resourcePrice.id);
            Player.Current.Items.RemoveItems(itemCountDiff <= 0
                        ? new List<Item>() { new Item(resourcePrice.id, (int)resourcePrice.Count) }
                        : new List<Item>() { new Item(resourcePrice.id, Player.Current.Items.ItemCount(resourcePrice.id)) }, pObj, pStatisticTag);
        }
    }
}
