// Paying, the bank and special offers, the boiler, debris and clickers, population: played as typed commands.
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine.StandIn;
using Xunit;

public class EconomyTests : GameTest
{
    const int Coins = 1, Gems = 2, Exp = 3, Wheat = 10, Hammer = 30;
    const string Tool = "GUI/UIGarbageInterface/RecieptItems/DragItemPrefab";

    public EconomyTests()
    {
        Type("wait 1");
        // The tutorial's two opening pages, as a player turns them.
        Type("click GUI/UITutorialInterface/nextButton");
        Type("click GUI/UITutorialInterface/nextButton");
    }

    // The rest of the opening tutorial (its mushroom, guided steps and last two pages): till then its locks keep touches off the map.
    void EndTutorial()
    {
        Type("wait 1");
        TutorialFromMushroom();
    }

    static int Count(int id) => Player.Current.Items.ItemCount(id);

    static void Give(int id, int count) =>
        Player.Current.Items.AddItem(id, count, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);

    static EntityGarbage Debris(string name) =>
        Player.Current.Entities.GetEntities<EntityGarbage>().First(e => e.ViewGameObject != null && e.ViewGameObject.name == name);

    // Taps the debris and drags its tool over it.
    void UseTool(string debris)
    {
        Type("tap " + debris);
        Type("wait 1");
        Type("drag " + Tool + " " + debris);
    }

    [Fact]
    public void PayingTakesOwnedGoodsOffersAShortageForGemsAndSendsToTheBank()
    {
        EndTutorial();
        // A shortage of goods: the hammer is offered for gems; OK takes them.
        UseTool("Stones#37");
        var offer = Type("show GUI/UINeedResourcesInterface");
        Assert.Contains("countText \"1\"", offer);
        Assert.Contains("priceText \"1\"", offer);
        Type("click GUI/UINeedResourcesInterface/okButton");
        Assert.Equal(23, Count(Gems));                 // 25, less the tutorial's speed-up and the hammer
        Assert.Equal(1, Debris("Stones#37").Lives);

        // Enough of everything: the owned hammer is paid at once, no window.
        Give(Hammer, 1);
        UseTool("Stones#37");
        Assert.Contains("error", Type("show GUI/UINeedResourcesInterface"));
        Assert.Equal(0, Count(Hammer));
        Assert.Equal(23, Count(Gems));

        // A gem price the player cannot pay opens the gem bank.
        Player.Current.Items.RemoveItem(Gems, Count(Gems), null, StatisticTag.QUEST);
        UseTool("Stones#39");
        Type("click GUI/UINeedResourcesInterface/okButton");
        Assert.Contains("titleText \"Buy gems\"", Type("show GUI/UIBank"));
        Assert.Equal(2, Debris("Stones#39").Lives);

        // A shortage of coins alone opens the coin bank (a house from the shop, with no coins left).
        Player.Current.Items.RemoveItem(Coins, Count(Coins), null, StatisticTag.QUEST);
        Type("click GUI/UIBank/closeButton");
        Type("click GUI/MainInterface/shopButton");
        Type("click GUI/ShopWindow/tabs/TabItem");                      // houses (the tutorial left it on decorations)
        Type("drag GUI/ShopWindow/items/Content/ShopItem0 20,17");
        Assert.Contains("titleText \"Buy coins\"", Type("show GUI/UIBank"));
        Assert.Empty(Runtime.Errors);
    }

    [Fact]
    public void TheBankSellsItsPacksOnlyWhenTheStorePaysAndAnOfferRunsItsTimeAndComesAgainAfterItsCooldown()
    {
        Type("click GUI/MainInterface/addCoinsButton");
        Type("wait 1");
        var bank = Type("show GUI/UIBank");
        Assert.Contains("countText \"6000\"", bank);
        Assert.Contains("priceText \"$9.99\"", bank);
        Type("click GUI/UIBank/items/container/BankItem0");
        Assert.Equal(1000, Count(Coins));
        Billing.AppStore.SucceedNextPurchase();
        Type("click GUI/UIBank/items/container/BankItem0");
        Assert.Equal(2000, Count(Coins));
        Type("click GUI/UIBank/closeButton");

        // Level 3 brings the gem offer: the HUD shows its time, its window opens, buying it ends it.
        Give(Exp, 200);
        Type("wait 10");
        Assert.NotEqual("", Commands.Find("GUI/MainInterface/SpecialOfferButton/specialOfferTime").GetComponent<UnityEngine.UI.Text>().text);
        var window = Type("show GUI/UISuperOfferInterface");
        Assert.Contains("\"-60%\"", window);
        Billing.AppStore.SucceedNextPurchase();
        Type("click GUI/UISuperOfferInterface/buyNowButton");
        Assert.Equal(25 + 120, Count(Gems));
        Assert.Contains("error", Type("show GUI/MainInterface/SpecialOfferButton"));
        Assert.DoesNotContain("specialOfferTime", Type("show GUI/MainInterface"));   // its time goes with it
        // After the 12-hour cooldown the offer comes again.
        Type("wait 43210");
        Assert.DoesNotContain("error", Type("show GUI/MainInterface/SpecialOfferButton"));
        Assert.Empty(Runtime.Errors);
    }

    [Fact]
    public void TheBoilerTakesOneUnitASlotGivesItBackBrewsAndKeepsItsSlotsOverARestart()
    {
        const string Drag = "drag GUI/UIBoiler/ingridients/container/ColorDragItem0 GUI/UIBoiler/tasks";
        EndTutorial();
        Type("tap boiler#53");
        Type(Drag);
        Type(Drag);
        Assert.Equal(1, Count(Wheat));                 // 3 left by the tutorial's flour
        Type("click GUI/UIBoiler/tasks/container/ReceipeItem0");
        Assert.Equal(2, Count(Wheat));
        Assert.Null(Boiler.Instance.BoilerLoadedItems[0]);
        Assert.False(Commands.Execute("quit", new System.IO.StringWriter()));

        Scene.Setup();                                 // the second slot keeps its wheat behind the empty first
        Type("wait 1");
        Assert.Equal(new int?[] { null, Wheat, null }, Boiler.Instance.BoilerLoadedItems.Select(i => i?.id));
        Type("tap boiler#53");
        Type("click GUI/UIBoiler/tasks/container/ReceipeItem1");
        Assert.Equal(3, Count(Wheat));
        Type(Drag);
        Type(Drag);
        Type(Drag);
        Type("click GUI/UIBoiler/StartButton");
        Assert.Equal(0, Count(Wheat));
        Assert.Contains("titleText \"Cauldron\"", Type("tap boiler#53") + Type("show GUI/UIProgressInterface"));
        var job = Boiler.Instance.BoilerJobQueueData.GetCurrentJob();
        Assert.Contains(job.ItemId, new[] { 12, 18 });
        Assert.Empty(Runtime.Errors);
    }

    [Fact]
    public void AToolDroppedOnOtherDebrisLeavesItsWindowOpenWithoutAHintAndTheMapTakesTaps()
    {
        EndTutorial();
        Give(Hammer, 1);
        Type("tap Stones#37");
        Type("wait 1");
        Type("drag " + Tool + " Bush#41");          // the bush needs a saw
        Assert.Contains("countText \"1\"", Type("show " + Tool));
        Assert.Contains("error", Type("show GUI/UIItemHInt"));
        Type("tap Storage#21");
        Assert.Contains("TabItem", Type("show GUI/UINewStorage/tabs"));
    }

    [Fact]
    public void DebrisLosesALifePerToolAndKeepsItOverARestartAndClickersPayOnTap()
    {
        EndTutorial();
        Assert.Equal(1005, Count(Coins));
        Type("tap Mushroom#43");
        Assert.Equal(1005, Count(Coins));

        Give(Hammer, 1);
        UseTool("Stones#37");
        Assert.Equal(0, Count(Hammer));
        Assert.Equal(1025, Count(Coins));
        Assert.Equal(1, Debris("Stones#37").Lives);
        Assert.False(Commands.Execute("quit", new System.IO.StringWriter()));

        Scene.Setup();
        Type("wait 1");
        Assert.Equal(1, Debris("Stones#37").Lives);
        Assert.Equal(2, Debris("Stones#39").Lives);
        Assert.Empty(Runtime.Errors);
    }

    [Fact]
    public void PopulationCountsHousesAndAtTheLimitTheHudWarnsAndHousesAreRefused()
    {
        EndTutorial();   // its steps hold the input: the HUD's message waits for them
        Type("click GUI/MainInterface/shopButton");
        Type("click GUI/ShopWindow/tabs/TabItem");   // houses (the tutorial left it on decorations)
        Type("click GUI/ShopWindow/closeButton");
        Assert.Contains("peopleCount \"20\"", Type("show GUI/MainInterface"));
        Assert.Contains("label \"15/20\"", Type("show GUI/MainInterface/workPeopleIndicator"));    // the workshop's workers, of the citizens
        Type("click GUI/MainInterface/peopleButton");
        var hint = Type("show GUI/UIHintInterface");
        Assert.Contains("currentCountText \"20\"", hint);
        Assert.Contains("maxCountText \"100\"", hint);
        Type("click GUI/WindowBackground");

        // Past the limit the HUD count turns red, the people button asks for houses and the shop refuses them.
        Player.Current.Population.Limit = 15;
        Assert.Equal(ItemPrefab.BadColor, Commands.Find("GUI/MainInterface/peopleCount").GetComponent<UnityEngine.UI.Text>().color);
        Type("click GUI/MainInterface/peopleButton");
        Type("wait 1");
        Assert.Contains("titleText \"Not enough room\"", Type("show GUI/NeedPeopleMessages"));
        Type("click GUI/NeedPeopleMessages/okButton");
        Type("click GUI/MainInterface/shopButton");
        Type("drag GUI/ShopWindow/items/Content/ShopItem0 Map/area_town");
        Type("wait 1");
        Assert.Equal(2, Type("show Player").Split('\n').Count(l => l.Contains("HouseSmall#")));
        Assert.Contains("titleText", Type("show GUI/NeedPeopleMessages"));

        // Fewer citizens than the buildings need workers: the workers turn red.
        Player.Current.Population.Value = 10;
        Assert.Contains("label \"15/10\"", Type("show GUI/MainInterface/workPeopleIndicator"));
        Assert.Equal(ItemPrefab.BadColor, Commands.Find("GUI/MainInterface/workPeopleIndicator/label").GetComponent<UnityEngine.UI.Text>().color);
        Assert.Empty(Runtime.Errors);
    }
}
