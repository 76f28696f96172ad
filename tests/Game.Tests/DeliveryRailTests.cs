// The delivery station and the railway export as a player plays them (issue 8, jobs 6 and 7).
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using UnityEngine.StandIn;
using Xunit;

public class DeliveryRailTests : GameTest
{
    static int Count(int id) => Player.Current.Items.ItemCount(id);
    // No fault raised in the job's own classes (others' faults elsewhere in the town are not this test's).
    static void NoErrorsIn(params string[] classes) =>
        Assert.DoesNotContain(Runtime.Errors, e => classes.Any(c => e.ToString().Contains(" " + c)));
    static void Gain(int id, int count) => Player.Current.Items.AddItem(id, count, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);

    // Past the tutorial, at level 3 (the station and the railway open there), with goods in storage.
    void Ready(params int[] goods)
    {
        FinishTutorial();
        while (Player.Current.level < 3)
        {
            Gain(ItemDatabase.instance.expId, 100);
            Type("wait 1");
            Type("click GUI/UILevelUpInterface/closeButton");
        }
        foreach (var id in goods) Gain(id, 20);
        Type("wait 6");
        Type("click GUI/UISuperOfferInterface/closeButton");         // the level's special offer pops up 5 s after it
        Type("wait 1");
    }

    [Fact]
    public void DeliveryStationIsRepairedSendsItsCarWithThePaidGoodsAndItsReturnPaysTheReward()
    {
        Ready(10, 11, 12, 13, 15, 16, 17, 20, 21);
        Type("tap DeliveryStation#47");
        Assert.Contains("Repair the delivery station", Type("show GUI/UIRepairDelivery"));
        Type("click GUI/UIRepairDelivery/okButton");
        Assert.Equal(17, Count(20));                              // the bricks went into the repair
        Type("wait 5");
        Type("tap DeliveryStation#47");
        Type("click GUI/UICarQuests/CarQuestItems/container/CarQuestItem1");
        Assert.Contains("QuestNumber \"2\"", Type("show GUI/UICarQuests"));
        var order = UICarQuests.Instance.SelectedQuest.QuestInfo;
        var need = order.tasks[0].Item;
        int had = Count(need.id);                                 // 20, with what the tutorial left of wheat and flour
        Assert.Contains(had + "/" + (int)need.Count, Type("show GUI/UICarQuests/QuestItems"));
        Type("click GUI/UICarQuests/SendButton");
        Assert.Equal(had - (int)need.Count, Count(need.id));
        Type("wait 3");
        int gems = Count(2);
        Type("tap DeliveryStation#47");                            // on its way: gems bring it back now
        Type("click GUI/UIProgressDelivery/speedUpButton");
        Assert.Equal(gems - 1, Count(2));
        Type("wait 5");
        int coins = Count(1);
        Type("tap DeliveryStation#47");
        Assert.Equal(coins + order.GetCoinReward(), Count(1));

        Type("tap DeliveryStation#47");                            // a deleted order comes back after its cooldown
        Type("click GUI/UICarQuests/DeleteButton");
        Assert.Contains("Clock", Type("show GUI/UICarQuests/CarQuestItems/container/CarQuestItem0"));
        Type("wait 61");
        var slot = Type("show GUI/UICarQuests/CarQuestItems/container/CarQuestItem0");
        Assert.DoesNotContain("Clock", slot);
        Assert.Contains("CoinsText", slot);
        NoErrorsIn("DeliveryStation.", "UICarQuests.", "CarQuest", "UIProgressDelivery.", "UIRepairDelivery.");
    }

    // Once the premade orders are used up, new orders ask for goods the player can make (the list was left empty).
    [Fact]
    public void CarOrdersAfterThePremadeOnesAskForGoodsOfThePlayersLevel()
    {
        Ready();
        for (int i = 0; i < 8; i++)
            Assert.All(Player.Current.Quests.GenerateCarQuestInfo(true).tasks, t =>
                Assert.True(t.Item.Count > 0 && t.Item.Data.Category == ItemCategory.Produceable && t.Item.Data.Level <= 3));
    }

    [Fact]
    public void RailwayCarriagesArePaidTheTrainLeavesIsCalledBackForGemsAndBringsTheRewards()
    {
        const string carriage = "Player/RailwayStation#49/Train/CarriageParent/defaultCarriage(Clone)";
        Ready();
        Type("tap RailwayStation#49");
        Type("click GUI/UIDefaultNeedItem/okButton");              // 500 coins and a minute's work
        Type("wait 62");                                           // repaired: the first train comes in loaded
        Type("wait 25");
        var station = Player.Current.Entities.GetEntity<EntityExportParts>();
        int before = Count(1), first = station.GetRewardList().Where(r => r.id == 1).Sum(r => (int)r.Count);
        Type("tap RailwayStation#49");                             // its first load's rewards are taken: requests come
        Type("wait 3");
        Assert.True(first > 0);
        Assert.Equal(before + first, Count(1));
        Assert.Equal(3, station.Requests.Length);
        Assert.All(station.Requests, r => Assert.Equal(QuestType.Camelcade, r.type));
        foreach (var task in station.Requests.SelectMany(r => r.tasks)) Gain(task.itemID, task.itemCount); // the goods asked
        for (int i = 0; i < 3; i++)
        {
            int id = station.Requests[i].tasks[0].itemID, had = Count(id);
            Type($"tap {carriage}[{i}]");
            Assert.Equal(had - station.Requests[i].tasks.Where(t => t.itemID == id).Sum(t => t.itemCount), Count(id));
        }
        Type("wait 5");
        Assert.False(station.Vehicle.available);                   // all filled: the train is away for its cooldown
        Assert.InRange(station.SecondsTillArrival, 60, 120);
        Type("tap RailwayStation#49");
        Assert.Contains("couseNowButton", Type("show GUI/UISpeedUpTrain"));
        int gems = Count(2);
        Type("click GUI/UISpeedUpTrain/couseNowButton");
        Assert.True(Count(2) < gems);
        Type("wait 30");
        int coins = Count(1), reward = station.GetRewardList().Where(r => r.id == 1).Sum(r => (int)r.Count);
        Type("tap RailwayStation#49");
        Type("wait 3");                                            // the rewards drop from the carriages
        Assert.True(reward > 0);
        Assert.Equal(coins + reward, Count(1));
        NoErrorsIn("EntityExportParts.", "Train.", "Carriage.", "UISpeedUpTrain.", "QuestManagerCamelcade.", "TaskData.");
    }
}
