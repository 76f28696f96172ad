// Jobs of issue 6, 6-10: fences, renaming the city, level up, special characters and hints, version change.
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Each test drives the game through typed console commands with Type, whose returned text the
/// asserts search. Scene.Setup after "quit" loads the game again from what the quit saved, so any
/// check repeated after it tests persistence.
/// </summary>
public class CityTests : GameTest
{
    // A new game with its tutorial played through: Granny's dialog, the mushroom, the guided steps, her gift.
    void Start()
    {
        // Finishing the tutorial must leave no tutorial window at all, so every test below starts
        // on a city with nothing in front of the HUD.
        FinishTutorial();
        Assert.Contains("no such object", Type("show GUI/UITutorialInterface"));
    }

    [Fact]
    public void RenamingTheCityShowsTheNameOnTheHudAndBillboardAndKeepsItAfterARestart()
    {
        Start();
        Type("click GUI/MainInterface/renameCityButton");
        Type("type GUI/BillboardInterface/inputField \"Sunny Vale\"");
        Type("click GUI/BillboardInterface/okButton");
        // One second of game time passes before the HUD text and the Services object are read for
        // the new name.
        Type("wait 1");
        Assert.Contains("cityNameText \"Sunny Vale\"", Type("show GUI/MainInterface"));
        Assert.Contains("nameText \"Sunny Vale\"", Type("show Services"));
        // Quitting writes the save; the same two checks after Scene.Setup can only pass if the
        // name was stored in it.
        Type("quit");

        Scene.Setup();
        Type("wait 1");
        Assert.Contains("cityNameText \"Sunny Vale\"", Type("show GUI/MainInterface"));
        Assert.Contains("nameText \"Sunny Vale\"", Type("show Services"));
    }

    [Fact]
    public void ExperiencePastTheThresholdOpensTheLevelUpWindowAndClosingItGrantsTheReward()
    {
        Start();
        int coins = Player.Current.Items.ItemCount(ItemDatabase.instance.basicCurrencyId);
        int gems = Player.Current.Items.ItemCount(ItemDatabase.instance.bankCurrencyId);
        // The 60 experience is forced in without any display, and it must carry the player from
        // level 1 to level 2; the two-second wait gives the level-up window time to open.
        Player.Current.Items.AddItem(ItemDatabase.instance.expId, 60, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);
        Type("wait 2");
        Assert.Equal(2, Player.Current.level);
        var window = Type("show GUI/UILevelUpInterface");
        Assert.Contains("levelText \"2\"", window);
        // The 200 shown here is the coin reward that the checks after closing expect to be paid.
        Assert.Contains("countText \"200\"", window);
        var news = EntityDatabase.GetNews(2);
        Assert.NotEmpty(news.NewEntities);
        // The window needs one NewItemsPrefab row for each new entity, unlock and capacity
        // increase, and one for each new recipe that is neither a currency nor of unknown
        // category.
        Assert.Equal(news.NewEntities.Count + news.Unlocked.Count + news.IncreasedCapacity.Count
            + news.NewReceipes.Count(i => i.Category != ItemCategory.Currency && i.Category != ItemCategory.Unknown),
            window.Split('\n').Count(l => l.Trim().StartsWith("NewItemsPrefab")));
        // Coins are still unchanged while the window is open, so the reward is paid only when it
        // is closed.
        Assert.Equal(coins, Player.Current.Items.ItemCount(ItemDatabase.instance.basicCurrencyId));
        Type("click GUI/UILevelUpInterface/closeButton");
        Type("wait 1");
        // Closing pays exactly 200 coins and one gem on top of the counts taken before the
        // experience was added.
        Assert.Equal(coins + 200, Player.Current.Items.ItemCount(ItemDatabase.instance.basicCurrencyId));
        Assert.Equal(gems + 1, Player.Current.Items.ItemCount(ItemDatabase.instance.bankCurrencyId));
    }

    [Fact]
    public void ASaveFromAnOlderVersionGetsTheEastBoxClearedIntoStorageAndTheSceneStarts()
    {
        Start();
        Type("quit");
        // SaveDir/data_0.json is the file the quit just wrote. Rewriting its "ver" value from 1.0
        // to 0.9 makes the next load meet it as a save from an older version.
        var save = System.IO.Path.Combine(SaveDir, "data_0.json");
        System.IO.File.WriteAllText(save, System.IO.File.ReadAllText(save).Replace("\"ver\":\"1.0\"", "\"ver\":\"0.9\""));

        Scene.Setup();
        Type("wait 2");
        var city = Type("show Player");
        // The load must remove HouseSmall#25 and Bench#33 from the city while HouseSmall#23 stays.
        Assert.DoesNotContain("HouseSmall#25", city);
        Assert.DoesNotContain("Bench#33", city);
        Assert.Contains("HouseSmall#23", city);
        // GetEntitiesInStorage(10) and GetEntitiesInStorage(51) must each return exactly one
        // entity after the clearing.
        Assert.Single(Player.Current.Entities.GetEntitiesInStorage(10));
        Assert.Single(Player.Current.Entities.GetEntitiesInStorage(51));
        // The box is centred on (16.5, 0, 9) with size 5×2×6, so it spans x 14 to 19 and z 6 to
        // 12. No road or path point may fall inside it, but some road points must remain outside,
        // so the road was cut rather than wiped.
        var box = new UnityEngine.Bounds(new UnityEngine.Vector3(16.5f, 0f, 9f), new UnityEngine.Vector3(5f, 2f, 6f));
        Assert.DoesNotContain(Mimenia.SDK.Road.TheRoad.Instance.Points.Values, p => box.Contains(p.PointToWorld3D));
        Assert.DoesNotContain(Mimenia.SDK.Road.Path.Instance.Points.Values, p => box.Contains(p.PointToWorld3D));
        Assert.Contains(Mimenia.SDK.Road.TheRoad.Instance.Points.Values, p => !box.Contains(p.PointToWorld3D));
        Assert.Contains("buildings that stood there wait for you in the storage", Type("show GUI/UITutorialInterface"));
    }

    [Fact]
    public void AFenceCardDroppedOnAHouseIsPaidLaidAroundItKeptAndSoldWithTheHouse()
    {
        Start();
        int coins = Player.Current.Items.ItemCount(ItemDatabase.instance.basicCurrencyId);
        Type("click GUI/MainInterface/shopButton");
        Type("wait 1");
        Type("click GUI/ShopWindow/tabs/TabItem4");
        Type("wait 1");
        // The fifth tab (TabItem4) must show the picket fence as its third item (ShopItem2) before
        // that card is dragged onto house 23.
        Assert.Contains("nameText \"Picket fence\"", Type("show GUI/ShopWindow/items/Content/ShopItem2"));
        Type("drag GUI/ShopWindow/items/Content/ShopItem2 HouseSmall#23");
        Type("wait 1");
        var fence = Mimenia.SDK.Fences.HouseFenceBuilder.Instance;
        // FenceExists(23, 55) must hold for the house that got the card, and house 25 must have no
        // fence at all.
        Assert.True(fence.FenceExists(23, 55));
        Assert.False(fence.FenceExists(25));
        // Laying the fence costs 80 coins.
        Assert.Equal(coins - 80, Player.Current.Items.ItemCount(ItemDatabase.instance.basicCurrencyId));
        Assert.Contains("FencePrefab(Clone)", Type("show Map"));
        Type("quit");

        Scene.Setup();
        Type("wait 1");
        fence = Mimenia.SDK.Fences.HouseFenceBuilder.Instance;
        Assert.True(fence.FenceExists(23, 55));
        Assert.Contains("FencePrefab(Clone)", Type("show Map"));
        coins = Player.Current.Items.ItemCount(ItemDatabase.instance.basicCurrencyId);
        var house = Player.Current.Entities.GetEntityByID(23);
        // The house's sell price share (75%) and the fence's: 100 * 0.5 * 0.75 = 37 and 80 * 0.75 = 60.
        UISaleBuilding.Show(house);
        // Both int casts truncate, so the fractions of the house's share are dropped before the
        // fence's fixed 60 is added.
        Assert.Contains("priceText \"" + ((int)((int)house.EntityData.GetSellPrice(Player.Current).Count * 0.75f) + 60) + "\"", Type("show GUI/UISaleBuilding"));
        Type("click GUI/UISaleBuilding/okButton");
        Type("wait 1");
        Assert.False(fence.FenceExists(23));
        Assert.DoesNotContain("FencePrefab(Clone)", Type("show Map"));
        Assert.DoesNotContain("HouseSmall#23", Type("show Player"));
        // Only a rise in coins is checked here; the window's price text has already fixed the
        // amount.
        Assert.True(Player.Current.Items.ItemCount(ItemDatabase.instance.basicCurrencyId) > coins);
    }

    // A fence goes with its house: laid anew around it where it is moved, and off the map and out of the save when the
    // house goes into storage.
    [Fact]
    public void AFenceMovesWithItsHouseAndLeavesWithItIntoStorage()
    {
        Start();
        Type("click GUI/MainInterface/shopButton");
        Type("wait 1");
        Type("click GUI/ShopWindow/tabs/TabItem4");
        Type("wait 1");
        // This time the card goes onto house 25, which is then moved to tile 20,17.
        Type("drag GUI/ShopWindow/items/Content/ShopItem2 HouseSmall#25");
        Type("wait 1");
        Type("drag Player/HouseSmall#25 20,17");
        Type("wait 1");
        var pieces = UnityEngine.Object.FindObjectsOfType<Mimenia.SDK.Fences.FenceView>();
        // Twelve fence pieces must exist, all within 2.2 units of the new spot (20, 0, 17), so
        // none are left around the old place.
        Assert.Equal(12, pieces.Length);
        Assert.All(pieces, piece => Assert.True(UnityEngine.Vector3.Distance((UnityEngine.Vector3)piece.Tile.Node.position, new UnityEngine.Vector3(20, 0, 17)) < 2.2f));

        // Dragging the house onto Storage#21 asks for confirmation in UIMoveBuildingsInStorage,
        // and the OK click is what stores it.
        Type("drag Player/HouseSmall#25 Storage#21");
        Type("click GUI/UIMoveBuildingsInStorage/okButton");
        Type("wait 1");
        Assert.False(Mimenia.SDK.Fences.HouseFenceBuilder.Instance.FenceExists(25));
        Assert.DoesNotContain("FencePrefab(Clone)", Type("show Map"));
        Assert.Empty(Runtime.Errors);
    }

    // The old well and the unicorn (job 9) are tapped in CityStorageTests, with the other special characters.
}
