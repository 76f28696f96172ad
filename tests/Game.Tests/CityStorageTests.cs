// Issue 6, jobs 3, 4 and 9: storage of buildings and selling, unlocking an area, special characters and hints.
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine.StandIn;
using Xunit;

public class CityStorageTests : GameTest
{
    int Coins => Player.Current.Items.ItemCount(ItemDatabase.instance.basicCurrencyId);

    // Job 3: a house dropped on the storage goes in and shows in its buildings tab; the shop puts it up again for free;
    // another house dropped there is sold instead (the offer's sell button) for 75% of its sell price.
    [Fact]
    public void ABuildingDroppedOnTheStorageIsStoredPlacedAgainForFreeOrSold()
    {
        FinishTutorial();
        Type("drag Player/HouseSmall#25 Storage#21");
        Type("click GUI/UIMoveBuildingsInStorage/okButton");
        Type("wait 1");
        Assert.Contains("no such object", Type("show Player/HouseSmall#25"));
        Type("tap Storage#21");
        Type("click GUI/UINewStorage/tabs/TabItem2");
        Type("wait 1");
        Assert.Contains("countText \"1\"", Type("show GUI/UINewStorage/items"));
        Type("click GUI/UINewStorage/closeButton");
        int coins = Coins;
        Type("click GUI/MainInterface/shopButton");
        Type("click GUI/ShopWindow/tabs/TabItem");                      // houses (the tutorial left it on decorations)
        Type("drag GUI/ShopWindow/items/Content/ShopItem0 20,17");
        Type("wait 1");
        Assert.Equal(coins, Coins);
        Assert.Empty(Player.Current.Entities.GetEntitiesInStorage(10));
        Assert.Equal(2, Player.Current.Entities.GetEntities(10).Count);

        Type("drag Player/HouseSmall#23 Storage#21");
        Type("click GUI/UIMoveBuildingsInStorage/sellButton");
        Assert.Contains("priceText \"37\"", Type("show GUI/UISaleBuilding")); // (int)(100 * 0.5 * 0.75)
        Type("click GUI/UISaleBuilding/okButton");
        Type("wait 1");
        Assert.Equal(coins + 37, Coins);
        Assert.Contains("no such object", Type("show Player/HouseSmall#23"));
        Assert.Empty(Runtime.Errors);
    }

    // Job 4: the east land tells the level it needs; at that level its price buys it and its reward is given,
    // and it stays bought after a restart.
    [Fact]
    public void ALockedAreaTellsItsLevelThenIsBoughtRewardedAndStaysUnlocked()
    {
        FinishTutorial();
        Assert.False(DropCottage("30,20"));                                 // locked land is not built on
        Type("tap area_east");
        Assert.Contains("text \"Level 2 needed\"", Type("show GUI/SoaringText"));
        Player.Current.Items.AddItem(ItemDatabase.instance.expId, 60, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);
        Type("wait 2");
        Type("click GUI/UILevelUpInterface/closeButton");
        Type("wait 1");
        int coins = Coins, exp = Player.Current.Items.ItemCount(ItemDatabase.instance.expId);
        Type("tap area_east");
        Assert.Contains("\"Buy\"", Type("show GUI/UIDialog"));
        Type("click GUI/UIDialog/Buttons/UIDialogButton/Button");
        Type("wait 1");
        Assert.True(AreaManager.GetUnlocked(1));
        Assert.Equal(coins - 500, Coins);
        Assert.Equal(exp + 50, Player.Current.Items.ItemCount(ItemDatabase.instance.expId));
        Assert.True(DropCottage("30,20"));
        Type("quit");

        Scene.Setup();
        Type("wait 1");
        Assert.True(AreaManager.GetUnlocked(1));
        Assert.False(AreaManager.GetUnlocked(2));
    }

    // Job 9: the old well in the locked hill tells its level; the castle says the frog has come; the unicorn sends the
    // camera to the prince while his quest is open; the frog sits at its spot with its quest; the pirate waits by the
    // broken port.
    [Fact]
    public void TappingTheSpecialCharactersShowsTheirHintsAndTargets()
    {
        FinishTutorial();
        Assert.Contains("text \"Level 5 needed\"", TapForHint("OldWell#59"));
        Assert.Contains("text \"Someone new has come to town!\"", TapForHint("Castle#961"));
        Assert.Contains("text \"The prince needs your help!\"", TapForHint("Unicorn#61"));
        Type("wait 2");
        var centre = GameCamera.instance.ScreenPointToNavCoord(new UnityEngine.Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f), null);
        Assert.True((centre - UnityEngine.GameObject.Find("Prince#969").transform.position).magnitude < 1f, centre.ToString());
        TapForHint("Frog#963");
        Assert.Contains("DragItemPrefab", Type("show GUI/UIMobsInterface/taskItems"));
        Type("click GUI/UIMobsInterface/waitButton");
        Assert.Equal(new UnityEngine.Vector3(28f, 2f, 28.5f), UnityEngine.GameObject.Find("Pirate#965").transform.position);
        Assert.Empty(Runtime.Errors);
    }

    // A cottage card dropped on the point: whether it was placed and paid (else its placing is cancelled at its bubble).
    bool DropCottage(string point)
    {
        int coins = Coins;
        Type("click GUI/MainInterface/shopButton");
        Type("wait 1");
        Type("click GUI/ShopWindow/tabs/TabItem");
        Type("wait 1");
        Type("drag GUI/ShopWindow/items/Content/ShopItem0 " + point);
        Type("wait 1");
        var site = Player.Current.Entities.GetEntities<Mimenia.SDK.Entities.EntityBuilder>().Single();
        Assert.Equal(site.IsConfirmed ? coins - 100 : coins, Coins);
        if (!site.IsConfirmed)
            Type("click \"Player/" + site.ViewGameObject.name + "/bubble node/Confirm/BubbleCustomButtonPrefab(Clone)\"");
        return site.IsConfirmed;
    }

    string TapForHint(string name)
    {
        Type("wait 4");
        Type("tap " + name);
        return Type("show GUI/SoaringText");
    }
}
