// Issue 6, jobs 1-5: the building shop, roads and paths, storage of buildings and selling, unlocking an area, repairing a building.
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class BuildingShopTests : GameTest
{
    // The tutorial played through as a player does: two pages, the mushroom, two pages.
    int Coins => Player.Current.Items.ItemCount(ItemDatabase.instance.basicCurrencyId);

    // Job 1: the HUD's shop button, a card dragged onto a free map point: the site is paid, builds for its time and a tap
    // on it puts up the house, which counts for the player; a card above the player's level is refused.
    [Fact]
    public void ShopCardDraggedOntoTheMapBuildsAPaidHouse()
    {
        FinishTutorial();
        int coins = Coins;
        var shop = Type("click GUI/MainInterface/shopButton") + Type("click GUI/ShopWindow/tabs/TabItem") + Type("show GUI/ShopWindow");   // houses (the tutorial left it on decorations)
        Assert.Contains("nameText \"Cottage\"", shop);
        Assert.Contains("descriptionText \"Needs level 3\"", shop);
        Type("drag GUI/ShopWindow/items/Content/ShopItem1 20,17");
        Assert.Empty(Player.Current.Entities.GetEntities<EntityBuilder>());
        Assert.Equal(coins, Coins);

        Assert.Equal("", Type("drag GUI/ShopWindow/items/Content/ShopItem0 20,17"));
        var site = Player.Current.Entities.GetEntities<EntityBuilder>().Single();
        Assert.Equal(coins - 100, Coins);
        Type("click GUI/ShopWindow/closeButton");
        Type("wait 10");
        Type("tap " + site.ViewGameObject.name);
        Assert.NotNull(site);
        Type("wait 25");
        Type("tap " + site.ViewGameObject.name);
        Assert.Equal(3, Player.Current.Entities.GetEntities(EntityDatabase.instance[10]).Count);
        Assert.Empty(Player.Current.Entities.GetEntities<EntityBuilder>());

        // The maximum count: a fourth cottage reaches the level-1 limit of 4; the card then shows the count against it and
        // the level that allows more, and a drag places nothing and charges nothing.
        Type("click GUI/MainInterface/shopButton");
        Type("drag GUI/ShopWindow/items/Content/ShopItem0 6,17");
        Type("wait 31");
        Type("tap " + Player.Current.Entities.GetEntities<EntityBuilder>().Single().ViewGameObject.name);
        Type("click GUI/MainInterface/shopButton");
        var card = Type("show GUI/ShopWindow/items/Content/ShopItem0");
        Assert.Contains("priceText \"4/4\"", card);
        Assert.Contains("descriptionText \"Needs level 3\"", card);
        coins = Coins;
        Type("drag GUI/ShopWindow/items/Content/ShopItem0 9,17");
        Assert.Empty(Player.Current.Entities.GetEntities<EntityBuilder>());
        Assert.Equal(coins, Coins);
        Assert.Equal(4, Player.Current.Entities.GetEntities(EntityDatabase.instance[10]).Count);
        // A build quest's shop button shows the cottage's card: it tells the level that allows more.
        Type("click GUI/ShopWindow/closeButton");
        ShopWindow.Show(EntityDatabase.instance[10]);
        Type("wait 1");
        Assert.Contains("text \"Level 3 needed\"", Type("show GUI/SoaringText"));
        Assert.Empty(Runtime.Errors);
    }

    // The shop's population rules: a business whose pack needs more citizens than the city has says so on its card and
    // its drag opens "Not enough workers" with the shop on Business; charged nothing, nothing placed.
    [Fact]
    public void ABusinessNeedingMoreCitizensThanTheCityHasIsRefused()
    {
        FinishTutorial();
        LevelUp(60);                                                         // level 2, 20 citizens; the cafe needs 30
        int coins = Coins;
        Type("click GUI/MainInterface/shopButton");
        Type("wait 1");
        Type("click GUI/ShopWindow/tabs/TabItem3");
        Type("wait 1");
        Assert.Contains("newInShopCountText \"4\"", Type("show GUI/ShopWindow/newInShop"));   // level 2's new buildings, less the seen fence
        var cafe = Card("Cafe");
        Assert.Contains("descriptionText \"Needs 30 citizens\"", Type("show " + cafe));
        Type("drag " + cafe + " 20,17");
        Type("wait 1");
        Assert.Equal(coins, Coins);
        Assert.Empty(Player.Current.Entities.GetEntities<EntityBuilder>());
        Assert.Contains("titleText \"Not enough workers\"", Type("show GUI/NeedPeopleMessages"));
        Assert.Contains("Cafe", Type("show GUI/ShopWindow/items"));
        Assert.Empty(Runtime.Errors);
    }

    // The population limit: at 95 of 100 people the town house card says "Population limit reached" and its drag opens
    // "Not enough room" with the shop on Houses; charged nothing, nothing placed.
    [Fact]
    public void AHouseAboveThePopulationLimitIsRefused()
    {
        FinishTutorial();
        LevelUp(60);
        LevelUp(130);                                                        // level 3
        Player.Current.Population.Value = 95;
        int coins = Coins;
        Type("click GUI/MainInterface/shopButton");
        Type("wait 1");
        Type("click GUI/ShopWindow/tabs/TabItem");
        Type("wait 1");
        var house = Card("HouseBig");
        Assert.Contains("descriptionText \"Population limit reached\"", Type("show " + house));
        Type("drag " + house + " 20,17");
        Type("wait 1");
        Type("click GUI/UISuperOfferInterface/closeButton");           // the level's special offer, shown first
        Type("wait 1");
        Assert.Equal(coins, Coins);
        Assert.Empty(Player.Current.Entities.GetEntities<EntityBuilder>());
        Assert.Contains("titleText \"Not enough room\"", Type("show GUI/NeedPeopleMessages"));
        Assert.Contains("Cottage", Type("show GUI/ShopWindow/items"));
        Assert.Empty(Runtime.Errors);
    }

    // A purchase that brings a level leaves no shop with the old level's cards: the flowerbed's point of experience reaches
    // level 2, whose window comes first (no shop is reopened under it); the shop then sells the stone fence (level 2).
    [Fact]
    public void APurchaseThatBringsALevelLeavesNoShopOfTheOldLevel()
    {
        FinishTutorial();
        Player.Current.Items.AddItem(ItemDatabase.instance.expId, 38, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);   // 49 of 50
        Type("click GUI/MainInterface/shopButton");
        Type("wait 1");
        Type("click GUI/ShopWindow/tabs/TabItem4");
        Type("wait 1");
        Type("drag " + Card("Flowerbed") + " 20,17");
        Type("wait 1");
        Assert.Contains("levelText \"2\"", Type("show GUI/UILevelUpInterface"));
        Assert.Contains("no such object", Type("show GUI/ShopWindow"));
        LevelUp(0);
        int coins = Coins;
        Type("click GUI/MainInterface/shopButton");
        Type("wait 1");
        Type("drag " + Card("FenceStone") + " HouseSmall#23");
        Type("wait 1");
        Assert.True(Mimenia.SDK.Fences.HouseFenceBuilder.Instance.FenceExists(23, 56));
        Assert.Equal(coins - 150, Coins);
        Assert.Empty(Runtime.Errors);
    }

    // A card's info button turns it to its info side, the building's info text, until its close button turns it back.
    [Fact]
    public void ACardsInfoButtonShowsItsInfoTextUntilItsCloseButton()
    {
        FinishTutorial();
        Type("click GUI/MainInterface/shopButton");
        Type("wait 1");
        Type("click GUI/ShopWindow/tabs/TabItem");
        Type("wait 1");
        var card = Card("HouseSmall");
        Assert.DoesNotContain("infoView", Type("show " + card));
        Type("click " + card + "/infoButton");
        Assert.Contains("infoView \"A small house: brings 10 citizens and pays rent\"", Type("show " + card));
        Type("click " + card + "/infoView/infoCloseButton");
        Assert.DoesNotContain("infoView", Type("show " + card));
        Assert.Empty(Runtime.Errors);
    }

    void LevelUp(int exp)
    {
        Player.Current.Items.AddItem(ItemDatabase.instance.expId, exp, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);
        Type("wait 2");
        Type("click GUI/UILevelUpInterface/closeButton");
        Type("wait 1");
    }

    // The path of the shop's card of that building.
    static string Card(string entity) => "GUI/ShopWindow/items/Content/" + GameObject.Find("GUI").transform.Find("ShopWindow/items/Content")
        .Cast<Transform>().First(t => t.gameObject.activeSelf && t.GetComponent<ShopItem>().entity.name == entity).name;
}
