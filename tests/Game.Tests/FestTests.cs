using System;
using System.IO;
using System.Text.RegularExpressions;
using Mimenia.SDK.Entities;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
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
        Type("click " + Tut + "/nextButton");
        Type("wait 5");
        Assert.Equal(1000, Count(1));   // the collect step waits for the player
        Type("tap Mushroom#43");
        Type("wait 3");
        Assert.Contains("Well done!", Type("show " + Tut));
        Type("click " + Tut + "/nextButton");
        Type("wait 2");
        Assert.Contains("Your citizens will ask you", Type("show " + Tut));
        Type("click " + Tut + "/nextButton");
        Type("wait 2");
        Assert.StartsWith("error:", Type("show " + Tut));
        Assert.Equal(1055, Count(1));   // 5 picked + the gift of 50
        Restart();
        Type("wait 1");
        Assert.StartsWith("error:", Type("show " + Tut));
        Assert.Equal(1055, Count(1));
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
        Type("click GUI/UINewStorage/items/container/StorageItem0");   // wheat, 5 in store
        Type("click GUI/UILoadGoods/plusButton");
        Type("click GUI/UILoadGoods/okButton");
        Assert.Contains("priceText \"9\"", Type("show " + Fest + "/itemsExport/container/FestivalBoxItem0"));
        int coins = Count(1);
        Type("click " + Fest + "/sendOrder");
        Assert.Equal(3, Count(10));
        Type("wait 200");
        Assert.Equal(coins, Count(1));          // paid when the sale's wait (210 s) is over
        Type("wait 20");
        Assert.Equal(coins + 9, Count(1));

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

        // The festival (started by Elvis, whom the opening city lacks): fireworks, twice the harvest, fireworks on
        // every tenth collection, and an end after its time.
        Player.Current.Quests.StartFestival();
        Assert.Equal(2f, CBQuestManager.currentFestivalMultiplier);
        Assert.Contains("(Clone)", Type("show GUI/FestivalFireworks"));
        Type("wait 7");
        Assert.StartsWith("error:", Type("show GUI/FestivalFireworks"));
        var house = (EntityProducer)UnityEngine.GameObject.Find("HouseSmall#23").GetComponent<EntityView>().Entity;
        for (int i = 1; i <= 10; i++)
        {
            Type("wait 61");
            coins = Count(1);
            Assert.True(house.TryCollect());
            Assert.Equal(coins + 20, Count(1));   // the house gives 10
            Assert.Equal(i == 10, !Type("show GUI/FestivalFireworks").StartsWith("error:"));
        }
        Type("wait 3600");
        Assert.Equal(1f, CBQuestManager.currentFestivalMultiplier);
        Assert.Equal(0L, Player.Current.Quests.FestivalEndTime);
        Assert.Empty(Runtime.Errors);
    }
}
