// Selling goods from storage, the workshop's job queue, clickers in areas and the stall's customers, played as typed commands.
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using UnityEngine.StandIn;
using Xunit;

public class TradeTests : GameTest
{
    const int Coins = 1, Gems = 2, Wheat = 10, Planks = 16;
    static int Count(int id) => Player.Current.Items.ItemCount(id);

    public TradeTests() => FinishTutorial();

    [Fact]
    public void AStorageCellSellsThePickedCountOfItsGoodsForCoins()
    {
        int coins = Count(Coins);
        Type("tap Storage#21");
        Type("click GUI/UINewStorage/items/container/StorageItem0");
        // Half the 3 wheat the tutorial's flour left, priced at its base price (5); one more picked.
        Assert.Contains("itemForLoadText \"1/3\"", Type("show GUI/UISaleItem"));
        Type("click GUI/UISaleItem/upButton");
        Assert.Contains("priceText \"10\"", Type("show GUI/UISaleItem"));
        Type("click GUI/UISaleItem/saleButton");
        Assert.Equal(1, Count(Wheat));
        Assert.Equal(coins + 10, Count(Coins));
        // Closing the dialog goes back to the storage window, its cell showing what is left.
        Assert.Contains("countText \"1\"", Type("show GUI/UINewStorage/items/container/StorageItem0"));
        Assert.Empty(Runtime.Errors);
    }

    [Fact]
    public void TheWorkshopQueueShowsTheJobItsTimerAFreeSlotAndABuyableOne()
    {
        const string Panel = "GUI/UIFactory/TaskPanel";
        Type("tap Workshop#981");
        Assert.Contains("EmptyText", Type("show " + Panel));
        // Nails need a plank the player lacks: it is bought for a gem and the job starts.
        Type("drag GUI/UIFactory/RecieptItems/DragItemPrefab Workshop#981");
        Type("click GUI/UINeedResourcesInterface/okButton");
        Type("wait 2");
        var panel = Type("show " + Panel);
        Assert.Matches("TimerText \"3\\ds\"", panel);
        Assert.Contains("SpeedUpButton", panel);
        Assert.Contains("TaskItem0", panel);
        Assert.Contains("priceText \"5\"", Type("show " + Panel + "/SlotItemsList/container/TaskItem1"));   // right after the free one
        // The buyable slot costs 5 gems and becomes a free one; the next (10 gems) follows it.
        Type("click " + Panel + "/SlotItemsList/container/TaskItem1/OpenClotButton");
        Assert.Equal(24 - 1 - 5, Count(Gems));         // 24 left by the tutorial's speed-up
        Assert.Contains("TaskItem1", Type("show " + Panel));
        Assert.Contains("priceText \"10\"", Type("show " + Panel + "/SlotItemsList/container/TaskItem2"));
        Assert.Empty(Runtime.Errors);
    }

    [Fact]
    public void SixWaitingDropsOfTheWorkshopRefuseASeventhJob()
    {
        const string Nails = "drag GUI/UIFactory/RecieptItems/DragItemPrefab Workshop#981";
        Player.Current.Items.AddItem(Planks, 7, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);
        Type("tap Workshop#981");
        for (int i = 0; i < 3; i++)
        {
            Type(Nails);
            Type(Nails);
            Type("wait 81");    // two slots: both jobs done
        }
        Type(Nails);
        Assert.Equal(1, Count(Planks));
        Assert.False(Player.Current.Entities.GetEntities<EntityBusiness>().Single(e => e.EntityData.name == "Workshop").IsWorking());
    }

    [Fact]
    public void TheTownsClickerAreaFillsWithPickupsThatPayTheirDropOnTapAndComeBack()
    {
        var area = Type("show Map/ClickerArea");
        Assert.Contains("DefaultObject001", area);
        Assert.Contains("DefaultObject002", area);
        // Its group drops 5 coins or a wheat.
        int coins = Count(Coins), wheat = Count(Wheat);
        // A pickup may fall on a character's cell, where a touch takes the character: tap one that stands clear.
        string Clear() => new[] { "DefaultObject001", "DefaultObject002" }.First(n =>
        {
            var go = UnityEngine.GameObject.Find(n);
            return GameCamera.instance.GetScreenPointObjects(GameCamera.instance.camera.WorldToScreenPoint(go.transform.position))[0] == go;
        });
        var name = Clear();
        Type("tap " + name);
        Assert.True(Count(Coins) == coins + 5 || Count(Wheat) == wheat + 1);
        // The group puts out 3 a round, 2 at once: the tapped one comes back at once, the next after its 60 s.
        Assert.Contains(name, Type("show Map/ClickerArea"));
        name = Clear();
        Type("tap " + name);
        Assert.DoesNotContain(name, Type("show Map/ClickerArea"));
        Type("wait 61");
        Assert.Contains(name, Type("show Map/ClickerArea"));
        Assert.Empty(Runtime.Errors);
    }

    [Fact]
    public void TheStallsCustomerIsServedByPayingItsGoodsAndPaysItsReward()
    {
        var customer = Player.Current.Entities.GetEntities<EntityCustomer>().Single();
        var quest = customer.Quest;
        var task = quest.tasks[0];
        int had = Count(task.itemID), coins = Count(Coins) + quest.rewards.Where(r => r.type == QuestRewardType.Items && r.itemID == Coins).Sum(r => r.itemCount);
        Type("tap Tourist#983");
        Assert.Contains("countText \"" + had + "/" + task.itemCount + "\"", Type("show GUI/UIShopInTouristZoneInterface/taskItems"));
        // The goods are paid (a shortage for gems), the order is done and its reward paid.
        Type("drag GUI/UIShopInTouristZoneInterface/taskItems/DragItemPrefab Tourist#983");
        Type("click GUI/UINeedResourcesInterface/okButton");
        Assert.Contains("error", Type("show GUI/UIShopInTouristZoneInterface"));
        Assert.Equal(System.Math.Max(0, had - task.itemCount), Count(task.itemID));
        Assert.Equal(coins, Count(Coins));
        Assert.Null(customer.Quest);
        // After its wait it comes back to the stall with a new order.
        Type("wait 30");
        Assert.NotNull(customer.Quest);
        Assert.Contains("taskItems", Type("tap Tourist#983") + Type("show GUI/UIShopInTouristZoneInterface"));
        // So it does when served in a loaded game.
        Type("quit");
        Scene.Setup();
        Type("wait 1");
        customer = Player.Current.Entities.GetEntities<EntityCustomer>().Single();
        Type("tap Tourist#983");
        Type("drag GUI/UIShopInTouristZoneInterface/taskItems/DragItemPrefab Tourist#983");
        Type("click GUI/UINeedResourcesInterface/okButton");
        Assert.Null(customer.Quest);
        Type("wait 30");
        Assert.NotNull(customer.Quest);
        Assert.Empty(Runtime.Errors);
    }
}
