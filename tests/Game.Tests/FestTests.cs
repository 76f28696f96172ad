using System;
using System.IO;
using System.Text.RegularExpressions;
using Mimenia.SDK.Entities;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class FestivalTutorialTests : GameTest
{
    const string Tut = "GUI/UITutorialInterface";
    const string Fest = "GUI/UINewFestivalInterface";

    static int Count(int id) => Player.Current.Items.ItemCount(id);

    // The opening tutorial, played through as a player does.
    void Restart()
    {
        Type("quit");
        Scene.Setup();
        Type("wait 1");
    }

    [Fact]
    public void OpeningTutorialRunsFromANewGameEndsAsThePlayerDoesItsStepsAndDoesNotRunAgain()
    {
        Type("wait 1");
        Assert.Contains("Welcome to your new town", Type("show " + Tut));
        Type("click " + Tut + "/nextButton");
        Type("wait 1");
        Assert.Contains("Tap the mushroom", Type("show " + Tut));
        Player.Current.Entities.GetEntityByID(43).Destroy();            // gone before its step: the step puts one back
        Type("click " + Tut + "/nextButton");
        Type("wait 5");
        Assert.Equal(1000, Count(1));   // the collect step waits for the player
        Assert.Empty(CarSpawner.Instance.Existing);                      // no cars nor walkers while the guided steps run
        Assert.False(CitizenSpawner.Instance.IsEnabled);
        var mushroom = Assert.Single(Player.Current.Entities.GetEntities(EntityDatabase.instance[65]));
        Assert.Equal(new Vector3(11.5f, 0, 21.5f), mushroom.ViewObjectPosition);
        Type("tap Mushroom#" + mushroom.ID);
        Type("wait 3");
        // The guided job: the bakery is the target, and only it takes a tap (the storage's is refused).
        Assert.Contains("Tap the bakery", Type("show " + Tut));
        Type("tap Storage#21");
        Assert.StartsWith("error:", Type("show GUI/UINewStorage"));
        var bakery = (EntityProducer)Player.Current.Entities.GetEntityByID(27);
        const string Recipe = "drag GUI/UIProduceInterface/RecieptItems/DragItemPrefab Bakery#27";
        Type("tap Bakery#27");
        Type(Recipe);
        Assert.True(bakery.IsWorking());                                  // started: 2 of the 5 wheat paid
        Restart();                                                       // the next start resumes at the speed-up, on the bakery
        bakery = (EntityProducer)Player.Current.Entities.GetEntityByID(27);
        Assert.Contains("Tap the bakery to see", Type("show " + Tut));
        Type("tap Bakery#27");
        Type("click GUI/UIProgressInterface/speedUpButton");             // sped up for a gem
        Assert.True(bakery.IsReady());
        Assert.Equal(24, Count(2));
        Type("wait 1");
        Type("tap Bakery#27");
        Type(Recipe);                                                    // collected
        Assert.Equal(1, Count(11));
        Type("wait 1");
        Assert.StartsWith("error:", Type("show " + Tut));                 // a 2-second wait before the next page
        Type("wait 2");
        // The guided purchase: Next, the shop, its decorations, the flowerbed card dropped on the town.
        Assert.Contains("flowerbed", Type("show " + Tut));
        Type("click " + Tut + "/nextButton");
        Type("wait 1");
        Assert.Contains("TitleText \"Drag\"", Type("show GUI/UITraningAnim"));   // the drag animation first, till its OK
        Type("click GUI/UITraningAnim/okButton");
        Type("wait 1");
        Type("click GUI/MainInterface/shopButton");
        Type("wait 1");
        Assert.Contains("Open the decorations", Type("show " + Tut));
        Type("click GUI/ShopWindow/tabs/TabItem4");
        Type("wait 1");
        Type("drag GUI/ShopWindow/items/Content/ShopItem0 5,10");
        Type("wait 3");
        Assert.Equal(3, Player.Current.Entities.GetEntities(EntityDatabase.instance[50]).Count);   // placed, beside the city's two
        Assert.Equal(955, Count(1));
        Assert.Contains("Well done!", Type("show " + Tut));
        Restart();                      // quit at "Well done": the next start resumes there
        Assert.Contains("Well done!", Type("show " + Tut));
        Type("click " + Tut + "/nextButton");
        Type("wait 2");
        Assert.StartsWith("error:", Type("show " + Tut));                 // the gift waits for a tap on the town
        Assert.Equal(955, Count(1));
        Type("tap area_town");
        Type("wait 2");
        // The people button: only it takes input (the bakery's tap is refused); its window open, the last page waits.
        Assert.Contains("Tap the people button", Type("show " + Tut));
        Type("tap Bakery#27");
        Assert.StartsWith("error:", Type("show GUI/UIProduceInterface"));
        Type("click GUI/MainInterface/peopleButton");
        Type("wait 2");
        Assert.Contains("currentCountText \"20\"", Type("show GUI/UIHintInterface"));
        Assert.StartsWith("error:", Type("show " + Tut));
        Type("click GUI/WindowBackground");
        Type("wait 2");
        Assert.Contains("Your citizens will ask you", Type("show " + Tut));
        Type("click " + Tut + "/nextButton");
        Type("wait 2");
        Assert.StartsWith("error:", Type("show " + Tut));
        Assert.Equal(1005, Count(1));   // 5 picked - 50 for the flowerbed + the gift of 50
        Assert.True(CitizenSpawner.Instance.IsEnabled);
        Restart();
        Type("wait 1");
        Assert.StartsWith("error:", Type("show " + Tut));
        Assert.Equal(1005, Count(1));
        Assert.Empty(Runtime.Errors);
    }

    // The mushroom step has the mushroom as its target: only it takes a tap.
    [Fact]
    public void MushroomStepTakesOnlyTheMushroomsTap()
    {
        Type("wait 2"); Type("click " + Tut + "/nextButton"); Type("wait 1"); Type("click " + Tut + "/nextButton"); Type("wait 1");
        Type("tap Storage#21");
        Type("tap Bakery#27");
        Assert.StartsWith("error:", Type("show GUI/UINewStorage"));
        Assert.StartsWith("error:", Type("show GUI/UIProduceInterface"));
    }

    // The guided job's tap on the bakery opens its window before the next step, whose hand goes from the recipe to the bakery.
    [Fact]
    public void GuidedJobShowsTheHandFromTheRecipeToTheBakery()
    {
        Type("wait 2"); Type("click " + Tut + "/nextButton"); Type("wait 1"); Type("click " + Tut + "/nextButton"); Type("wait 1");
        Type("tap Mushroom#43"); Type("wait 3");
        Type("tap Bakery#27"); Type("wait 1");
        Assert.Contains("Hand", Type("show FloatingGUI"));
    }

    // Elvis (the opening city's Elvis#2001) is served as any citizen once out of his car: his goods gained, his window
    // opened, dragged.
    EntityElvis ServeElvis()
    {
        var elvis = Player.Current.Entities.GetEntity<EntityElvis>();
        for (int i = 0; i < 30 && Type("show Player/Elvis#2001").StartsWith("error:"); i++)
            Type("wait 1");
        Assert.NotNull(elvis.Quest);
        foreach (var task in elvis.Quest.tasks)
            Player.Current.Items.AddItem(task.itemID, task.itemCount, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);
        Type("tap Elvis#2001");
        Type("drag GUI/UIMobsInterface/taskItems/DragItemPrefab Elvis#2001");
        Type("wait 1");
        return elvis;
    }

    [Fact]
    public void ElvisProgressStartsTheFestivalWhenItReachesItsRequirement()
    {
        FinishTutorial();
        Type("quit");
        Scene.Setup();
        Type("wait 0.5");
        var car = Player.Current.Entities.GetEntity<EntityCadillac>();   // from a start he drives his Cadillac,
        Assert.Same(Player.Current.Entities.GetEntity<EntityElvis>(), car.Driver);
        Assert.StartsWith("error:", Type("show Player/Elvis#2001"));
        var elvis = ServeElvis();                                         // then steps out beside it
        Assert.Null(car.Driver);
        Assert.Equal(1, elvis.Progress);
        Assert.NotNull(elvis.Quest);                   // the next of his two
        Restart();
        elvis = ServeElvis();
        Assert.Equal(2f, CBQuestManager.currentFestivalMultiplier);
        Assert.Equal(0, elvis.Progress);
        Assert.Equal(6, elvis.Required);               // 5 + L for the next one
        Assert.Null(elvis.Quest);                      // none while the festival's cooldown runs
        Assert.Empty(Runtime.Errors);
    }

    [Fact]
    public void FestivalSellsBuysRerollsRestocksAndItsMultiplierRunsItsTime()
    {
        FinishTutorial();
        while (Player.Current.level < 3)   // the festival place trades from level 3 (FestivalManager.Level)
        {
            Player.Current.Items.AddItem(ItemDatabase.instance.expId, 100, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);
            Type("wait 1");
        }
        Restart();

        // Sell: an export slot, a stored good, two of it, send.
        Type("tap FestivalPlace#51");
        Type("click " + Fest + "/itemsExport/container/FestivalBoxItem0");
        Type("click GUI/UINewStorage/items/container/StorageItem0");   // wheat, 3 in store
        Type("click GUI/UILoadGoods/plusButton");
        Type("click GUI/UILoadGoods/okButton");
        Assert.Contains("priceText \"9\"", Type("show " + Fest + "/itemsExport/container/FestivalBoxItem0"));
        int coins = Count(1);
        Type("click " + Fest + "/sendOrder");
        Assert.Equal(1, Count(10));
        Type("wait 200");
        Assert.Equal(coins, Count(1));          // paid when the sale's wait (210 s) is over

        // While it runs the place opens its festival progress; 10 gems pay the sale now and add 30 min to its time.
        Type("tap FestivalPlace#51");
        var progress = Type("show GUI/UIProgressFestival");
        Assert.Contains("timeText \"10s\"", progress);
        Assert.Contains("bonusText \"+ 0%\"", progress);   // no festival has run yet
        int gems0 = Count(2);
        Type("click GUI/UIProgressFestival/speedUpButton");
        Assert.Equal(gems0 - 10, Count(2));
        Assert.Equal(coins + 9, Count(1));
        Type("tap FestivalPlace#51");
        Assert.Matches("timeText \"30m ?(9|10)s\"", Type("show GUI/UIProgressFestival"));
        Type("click GUI/UIProgressFestival/closeButton");
        Type("wait 1811");

        // Buy the first offer (2 bricks for 44), then one that costs more than the coins held.
        Type("tap FestivalPlace#51");
        Type("click " + Fest + "/itemsImport/container/FestivalSellBoxItem0");
        Assert.Equal(2, Count(20));
        Assert.Equal(coins + 9 - 44, Count(1));
        Player.Current.Items.RemoveItem(Player.Current.Items.Coins, Count(1) - 10, null, StatisticTag.QUEST);
        Type("click " + Fest + "/itemsImport/container/FestivalSellBoxItem1");
        Assert.Equal(0, Count(21));
        Assert.DoesNotContain("error", Type("show GUI/UIBank"));   // the coin shop opens
        Type("click GUI/UIBank/closeButton");
        Player.Current.Items.AddItem(1, 500, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);

        // The bought offer stays bought over a restart; a restock hour passed while away brings a fresh list.
        const string offer0 = Fest + "/itemsImport/container/FestivalSellBoxItem0";
        Restart();
        Type("tap FestivalPlace#51");
        Assert.DoesNotContain("priceText", Type("show " + offer0));
        Type("quit");
        var save = Path.Combine(SaveDir, "data_0.json");
        var text = File.ReadAllText(save);
        var aged = Regex.Replace(text, "\"t\":-?\\d+\\}\\}\\s*$", "\"t\":" + DateTime.Now.AddDays(-1).ToBinary() + "}}");
        Assert.NotEqual(text, aged);
        File.WriteAllText(save, aged);
        Scene.Setup();
        Type("wait 6");
        Type("tap FestivalPlace#51");
        Assert.Contains("priceText", Type("show " + offer0));

        // Reroll for gems: 5 gems, a fresh list again.
        Type("click " + offer0);
        Assert.DoesNotContain("priceText", Type("show " + offer0));
        int gems = Count(2);
        Type("click " + Fest + "/ResetItemsButton");
        Assert.Equal(gems - 5, Count(2));
        Assert.Contains("priceText", Type("show " + offer0));
        Type("click " + Fest + "/closeButton");

        // The festival, started by Elvis's second sale: fireworks, twice the harvest, fireworks on every tenth
        // collection, and an end after its time.
        ServeElvis();
        ServeElvis();
        Assert.Equal(2f, CBQuestManager.currentFestivalMultiplier);
        Assert.Contains("(Clone)", Type("show GUI/FestivalFireworks"));
        Type("wait 7");
        Assert.StartsWith("error:", Type("show GUI/FestivalFireworks"));
        int collected = 0;
        for (int tries = 0; collected < 10 && tries < 30; tries++)
        {
            Type("wait 61");
            coins = Count(1);
            Type("tap HouseSmall#23");
            Type("drag GUI/UIProduceInterface/RecieptItems/DragItemPrefab HouseSmall#23");   // the swipe takes the ready houses
            int gained = Count(1) - coins;
            // A swipe may find no house ready yet; what it takes is doubled.
            Assert.True(gained % 20 == 0, "a house gives 10, twice that in the festival: " + gained);
            collected += gained / 20;
            Assert.Equal(collected >= 10, !Type("show GUI/FestivalFireworks").StartsWith("error:"));
        }
        Assert.True(collected >= 10);
        Type("wait 3600");
        Assert.Equal(1f, CBQuestManager.currentFestivalMultiplier);
        Assert.Equal(0L, Player.Current.Quests.FestivalEndTime);
        Assert.Empty(Runtime.Errors);
    }
}
