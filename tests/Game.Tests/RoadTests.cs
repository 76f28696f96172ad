using System.Linq;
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

    // A car finds its way over the road: from the road's start to the end of its branch it keeps to road tiles; a road
    // tile that no road joins is no way. A walker finds its way from the road's far end over the paths to the houses'
    // sides and the storage's entrance, and sent to where it stands it has arrived: it stops there.
    [Fact]
    public void ACarKeepsToTheRoadTilesAndFindsNoWayToAnUnjoinedTile()
    {
        Type("wait 4");
        var car = (TownUnit)CarSpawner.Instance.Existing.First();
        TheRoad.Instance.AddPoint(new Vector3(30.5f, 0, 30.5f));
        Assert.False(car.Move(new Vector3(30.5f, 0, 30.5f)));
        car.transform.position = CarSpawner.Instance.InPoint;
        Assert.True(car.Move(new Vector3(17.5f, 0, 17.5f)));
        var grid = AstarPath.active.astarData.gridGraph;
        for (int i = 0; i < 200 && car.IsMoving; i++)
        {
            Type("wait 0.1");
            Assert.True(TheRoad.Instance.Points.ContainsKey(grid.GetNearest(car.transform.position).node.position), car.transform.position.ToString());
        }
        Assert.False(car.IsMoving);

        var walker = UnityEngine.Object.FindObjectsOfType<TownUnit>().First(u => !(u is TownUnitCar) && u.GetComponent<EntityView>()?.Entity is EntityCitizen);
        foreach (var point in new[] { new Vector3(12, 0, 8.5f), new Vector3(15, 0, 5.5f), new Vector3(7.5f, 0, 5.5f) })
        {
            walker.transform.position = new Vector3(23.5f, 0, 11.5f);
            Assert.True(walker.Move(point), point.ToString());
        }
        bool stopped = false;
        walker.OnStop += u => stopped = true;
        walker.transform.position = new Vector3(7.5f, 0, 11.5f);
        Assert.True(walker.Move(new Vector3(7.5f, 0, 11.5f)));
        Type("wait 0.1");
        Assert.True(stopped);
    }
}
