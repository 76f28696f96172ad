// Issue 8 job 4: the flying ship's order board (and issue 3's iTween through Vehicle: the ship's route).
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class BoardTests : GameTest
{
    const string Board = "GUI/UIOrdersInterface", Rows = Board + "/orderList/container/UIOrderItem";

    static void Gain(int id, int count) =>
        Player.Current.Items.AddItem(id, count, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);

    // Level 2 and the port repaired as its repair job's end leaves it (the job started as its confirm starts it): the ship
    // flies in along its first route; a tap on it collects the first reward, and the board opens.
    FlyingShip OpenBoard(out Vector3 end)
    {
        FinishTutorial();
        Gain(ItemDatabase.instance.expId, 100);
        Type("wait 1");
        Type("click GUI/UILevelUpInterface/closeButton");
        var port = Player.Current.Entities.GetEntity<EntityPort>();
        Assert.True(port.TryRepair(true));
        Type("wait " + (port.RepairInfo.Time + 40));
        var ship = FlyingShip.instance;
        end = ship.GetComponent<VehicleRoutes>().Routes.Find(r => r.Vehicle == "FlyingShip").Paths.Find(p => p.Name == "path").Points.Last();
        Assert.True(ship.available && Vector3.Distance(ship.transform.position, end) < 0.5f);
        Type("tap FlyingShip");
        Type("wait 3");
        return ship;
    }

    [Fact]
    public void BoardOrdersAreShownSentByShipAlongItsRoutePaidOnReturnAndADeletedSlotCoolsDownUntilGemsSkipIt()
    {
        var announced = new System.Collections.Generic.List<Mimenia.SDK.Quests.QuestInfo>();
        Mimenia.SDK.Quests.QuestManagerBasic.OnGlobalQuestNew += (m, q) => announced.Add(q);
        var ship = OpenBoard(out var end);
        var orders = Player.Current.BoardQuests.ActiveQuests;
        Assert.Equal(3, orders.Count);
        Assert.IsType<Mimenia.SDK.Quests.PremadeQuest>(orders[0]);                 // a premade order is announced as often as
        Assert.Equal(announced.Count(q => q == orders[1]), announced.Count(q => q == orders[0]));   // a generated one
        Assert.Contains("UIOrderItem2", Type("show " + Board));
        Type("click " + Rows + "1");
        Assert.Contains($"countText \"{orders[1].rewards[0].itemCount}\"", Type("show " + Board + "/detailPanel/rewardList"));
        Assert.Contains("title \"Order details\"", Type("show " + Board + "/detailPanel"));

        var order = orders[0];
        foreach (var task in order.tasks) Gain(task.itemID, task.itemCount);
        var goods = order.tasks.Select(t => Player.Current.Items.ItemCount(t.itemID)).ToList();
        Type("click " + Rows + "0");
        Type("click " + Board + "/detailPanel/sendButton");
        Assert.Equal(goods.Select((n, i) => n - order.tasks[i].itemCount), order.tasks.Select(t => Player.Current.Items.ItemCount(t.itemID)));
        float farthest = 0;
        for (int i = 0; i < 12 && !ship.available; i++, Type("wait 5"))
            farthest = Mathf.Max(farthest, Vector3.Distance(ship.transform.position, end));
        Assert.True(farthest > 20 && ship.available && Vector3.Distance(ship.transform.position, end) < 0.5f);
        Assert.DoesNotContain(order, orders);
        Assert.Equal(3, orders.Count);
        int coins = Player.Current.Items.ItemCount(1);
        Type("tap FlyingShip");                                     // the order's reward
        Assert.Equal(coins + order.rewards.First(r => r.itemID == 1).itemCount, Player.Current.Items.ItemCount(1));

        Type("tap FlyingShip");
        Type("wait 1");
        Type("click " + Rows + "2");
        Type("click " + Board + "/detailPanel/deleteButton");
        Type("wait 1");
        var timer = Type("show " + Board + "/timerPanel");
        Assert.Matches("timeText \"(10m 0s|9m 59s)\"", timer);      // a second may tick before the show
        int gems = Player.Current.Items.ItemCount(2), price = int.Parse(timer.Split("priceText \"")[1].Split('"')[0]);
        Type("click " + Board + "/timerPanel/speedUpButton");
        Type("wait 1");
        Assert.Equal(gems - price, Player.Current.Items.ItemCount(2));
        Assert.True(orders[2].time <= 0);
        Assert.Contains("sendButton", Type("show " + Board + "/detailPanel"));
        Assert.Empty(Runtime.Errors);
    }

    // A deleted premade order's slot keeps its cooldown over a restart, as a generated order's does.
    [Fact]
    public void ADeletedPremadeOrderKeepsItsCooldownOverARestart()
    {
        OpenBoard(out _);
        Assert.IsType<Mimenia.SDK.Quests.PremadeQuest>(Player.Current.BoardQuests.ActiveQuests[0]);
        Type("click " + Rows + "0");
        Type("click " + Board + "/detailPanel/deleteButton");
        Type("wait 1");
        Assert.False(Commands.Execute("quit", new System.IO.StringWriter()));
        Scene.Setup();
        Type("wait 60");
        Type("tap FlyingShip");
        Type("wait 1");
        Type("click " + Rows + "0");
        Assert.Matches("timeText \"\\d+m", Type("show " + Board + "/timerPanel"));
        Assert.StartsWith("error:", Type("show " + Board + "/detailPanel/sendButton"));
    }

    // The order on board is saved with the game: after a restart the ship comes back with it and pays its reward.
    [Fact]
    public void AnOrderSentBeforeARestartIsPaidWhenTheShipReturns()
    {
        OpenBoard(out _);
        var order = Player.Current.BoardQuests.ActiveQuests[0];
        foreach (var task in order.tasks) Gain(task.itemID, task.itemCount);
        Type("click " + Board + "/detailPanel/sendButton");
        Type("wait 3");
        Assert.False(Commands.Execute("quit", new System.IO.StringWriter()));
        Scene.Setup();
        Type("wait 60");
        int coins = Player.Current.Items.ItemCount(1);
        Type("tap FlyingShip");
        Assert.Equal(coins + order.rewards.First(r => r.itemID == 1).itemCount, Player.Current.Items.ItemCount(1));
        Assert.Empty(Runtime.Errors);
    }
}
