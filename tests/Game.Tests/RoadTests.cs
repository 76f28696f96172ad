using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Road;
using Pathfinding;
using UnityEngine;
using Xunit;

public class RoadTests : GameTest
{
    // A Road card from the shop's Roads tab, dropped on an empty cell, lays one tile there and charges its price (10).
    [Fact]
    public void RoadCardDroppedOnMapLaysTileAndChargesPrice()
    {
        FinishTutorial();
        int coins = Player.Current.Items.ItemCount(ItemDatabase.instance.basicCurrencyId);
        Type("click GUI/MainInterface/shopButton"); Type("wait 1");
        Type("click GUI/ShopWindow/tabs/TabItem5"); Type("wait 1");
        Assert.DoesNotContain("error", Type("drag GUI/ShopWindow/items/Content/ShopItem0 19.5,16.5"));
        Assert.True(TheRoad.Instance.Points.ContainsKey((Int3)new Vector3(19.5f, 0, 16.5f)));
        Assert.Equal(coins - 10, Player.Current.Items.ItemCount(ItemDatabase.instance.basicCurrencyId));

        // The tile holds its cell: a cottage dropped over it is not placed and charges nothing.
        Type("click GUI/MainInterface/shopButton"); Type("wait 1");
        Type("click GUI/ShopWindow/tabs/TabItem"); Type("wait 1");
        Type("drag GUI/ShopWindow/items/Content/ShopItem0 20,17");
        Assert.DoesNotContain(Player.Current.Entities.GetEntities<EntityBuilder>(), site => site.IsConfirmed);
        Assert.Equal(coins - 10, Player.Current.Items.ItemCount(ItemDatabase.instance.basicCurrencyId));
    }
}
