/*
 * Extension methods that answer common questions about an EntityData, such as price, build time,
 * count and limits, each evaluated for Player.Current so callers need not pass the player.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using UnityEngine;

static class EntityHelper
{
    public static int BuildTime(this EntityData _data)
    {
        return _data.GetBuildTime(Player.Current);
    }

    public static int BuildReward(this EntityData _data)
    {
        return _data.GetBuildReward(Player.Current);
    }

    public static Item Price(this EntityData _data)
    {
        // A null data gives a zero amount of the basic currency instead of calling GetPrice.
        if (_data == null) return new Item(ItemDatabase.instance.basicCurrency, 0);
        return _data.GetPrice(Player.Current);
    }

    public static Item SellPrice(this EntityData _data)
    {
        return _data.GetSellPrice(Player.Current);
    }

    public static int Count(this EntityData _data)
    {
        // Counts the live entities that the current player's controller matches for this data.
        return Player.Current.Entities.GetEntities(_data).Count;
    }

    public static EntityData.CanBuyInfo Buyable(this EntityData _data)
    {
        return _data.CanBuy(Player.Current);
    }

    public static int MaxCount(this EntityData _data)
    {
        return _data.GetMaximum(Player.Current);
    }

    public static int MinLevel(this EntityData _data)
    {
        return _data.GetMinLevel();
    }
}
