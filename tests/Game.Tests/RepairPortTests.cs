// Issue 6 job 5 (repairing a broken building) and issue 8 job 5 (the port and the boat's crates).
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class RepairPortTests : GameTest
{
    static void Gain(int id, int count) =>
        Player.Current.Items.AddItem(id, count, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);

    static int Count(int id) => Player.Current.Items.ItemCount(id);

    void LevelUpTo(int level)
    {
        while (Player.Current.level < level)
        {
            Gain(ItemDatabase.instance.expId, 100);
            Type("wait 1");
            Type("click GUI/UILevelUpInterface/closeButton");
        }
    }

    [Fact]
    public void TappingABrokenBuildingShowsItsNeedsPayingStartsTheRepairAndItWorksAfterItsTime()
    {
        FinishTutorial();
        Type("tap OldMill#901");
        Assert.Contains("text \"Level 2 needed\"", Type("show GUI/SoaringText"));
        LevelUpTo(2);
        Type("tap OldMill#903");                                   // the same mill in the locked east area
        Assert.Contains("TitleText \"New land\"", Type("show GUI/UIDialog"));
        Assert.StartsWith("error:", Type("show GUI/UIDefaultNeedItem"));
        Type("click GUI/UIDialog/closeButton");
        Gain(16, 2);                                               // two planks
        Type("tap OldMill#901");
        var needs = Type("show GUI/UIDefaultNeedItem");
        Assert.Contains("countText \"2/2\"", needs);
        Assert.Contains("/100\"", needs);
        int coins = Count(1), exp = Count(3);
        Type("click GUI/UIDefaultNeedItem/okButton");
        Type("wait 1");
        Assert.Equal(coins - 100, Count(1));
        Assert.Equal(0, Count(16));
        Assert.Contains("Tent", Type("show Player/OldMill#901"));
        Type("wait 30");
        Type("tap OldMill#901");                                   // the finished tent opens
        Type("wait 2");
        Assert.Equal(exp + 20, Count(3));
        Assert.DoesNotContain("Tent", Type("show Player/OldMill#901"));
        Assert.True(((EntityRepairable)Player.Current.Entities.GetEntity("OldMill")).IsRepaired);
        Assert.Empty(Runtime.Errors);
    }

    // From level 3 the unrepaired port keeps a visitor and forgets it when it goes; other entities going (a house
    // put in storage) are not its visitor.
    [Fact]
    public void AtLevel3TheUnrepairedPortsVisitorLetsAHouseGoIntoStorage()
    {
        FinishTutorial();
        LevelUpTo(3);
        Assert.NotNull(Player.Current.Entities.GetEntity<EntityPort>().Mob);
        Type("drag Player/HouseSmall#25 Storage#21");
        Type("click GUI/UIMoveBuildingsInStorage/okButton");
        Type("wait 1");
        Assert.Single(Player.Current.Entities.GetEntitiesInStorage(10));
        Assert.Empty(Runtime.Errors);
    }

    [Fact]
    public void PortRepairedAfterItsQuestLightsTheBoardAndTheBoatsCratesPayGoodsRewardsAndTheFullLoadBonus()
    {
        FinishTutorial();
        LevelUpTo(2);
        Type("click GUI/MainInterface/QuestNotification/Panel");   // the harvest quest, then the captain's (quest 20):
        Type("wait 1");                                            // his greeting waits for his ship's return
        Type("click GUI/MainInterface/QuestNotification/Panel");
        Type("wait 1");
        Gain(16, 5); Gain(20, 3);                                  // the port's planks and bricks
        Type("tap Port#45");
        Assert.Contains("Help the pirate first!", Type("show GUI/SoaringText"));
        Gain(16, 3);                                               // the pirate's quest: 3 planks in storage
        Type("wait 2");
        Type("tap Port#45");
        Type("click GUI/UIDefaultNeedItem/okButton");
        Type("wait 61");
        Type("tap Port#45");
        Type("wait 2");
        Assert.True(Player.Current.Entities.GetEntity<EntityPort>().IsRepaired);
        Assert.StartsWith("error:", Type("show GUI/UITutorialInterface"));
        Type("wait 40");                                           // the ship docks at the port: the captain greets
        Assert.Contains("Ahoy, mayor!", Type("show GUI/UITutorialInterface"));
        Type("click GUI/UITutorialInterface/nextButton");
        var captain = Player.Current.Quests.GetActive(QuestDatabase.Instance[20]).Active;   // his errands wait for level 3
        Assert.IsType<TutorialConditionOnLevel>(captain.CurrentStage);
        var rows = Type("show Player/Port#45/PortBoard").Split('\n').Count(l => l.Trim().StartsWith("lists"));
        Assert.Equal(System.Math.Min(9, Player.Current.BoardQuests.ActiveQuests.Count), rows);   // the board shows the ship's orders

        LevelUpTo(4);
        Assert.DoesNotContain("EnableOnRepair0", Type("show Sea/Boat"));   // the broken boat's scenery only
        Gain(16, 5); Gain(21, 3);                                  // the boat's repair
        Type("tap Desk_ship#55");
        Type("wait 2");
        Assert.DoesNotContain("DisableOnRepair0", Type("show Sea/Boat"));
        Assert.False(Commands.Execute("quit", new System.IO.StringWriter()));   // the crates survive a restart
        Scene.Setup();
        Type("wait 2");
        var scenery = Type("show Sea/Boat");                       // and so does the repaired scenery
        Assert.Contains("EnableOnRepair0", scenery);
        Assert.DoesNotContain("DisableOnRepair0", scenery);
        Type("tap Desk_ship#55");
        Type("wait 1");
        captain = Player.Current.Quests.GetActive(QuestDatabase.Instance[20]).Active;   // then for a crate loaded on the boat
        Assert.IsType<TutorialConditionEvent>(captain.CurrentStage);
        var boat = Player.Current.GetComponent<QuestManagerBoat>();
        var crates = boat.ActiveQuests.Take(9).Select((q, i) => (q, i)).Where(c => c.q != null).ToList();   // 3 rows of 3 slots
        Assert.Equal(3, crates.Count);
        foreach (var (quest, i) in crates)
        {
            foreach (var task in quest.tasks) Gain(task.itemID, task.itemCount);
            var goods = quest.tasks.Select(t => Count(t.itemID)).ToList();
            int coins = Count(1), exp = Count(3);
            int coinReward = quest.rewards.Where(r => r.itemID == 1).Sum(r => r.itemCount);
            int expReward = quest.rewards.Where(r => r.itemID == 3).Sum(r => r.itemCount) + (i == crates.Last().i ? 100 : 0);
            Assert.Equal("", Type("click GUI/UIBoatInterface/crates" + i + "/button"));
            Assert.Equal(goods.Select((g, k) => g - quest.tasks[k].itemCount), quest.tasks.Select(t => Count(t.itemID)));
            Assert.Equal(coins + coinReward, Count(1));
            Assert.Equal(exp + expReward, Count(3));               // the last crate also pays the full load's bonus
        }
        Assert.IsType<QuestLogicQuestsComplete>(captain.CurrentStage);
        Type("wait 5");                                            // the full boat sails off along its route...
        Assert.NotEqual(new Vector3(36, 0, 20), Boat.instance.transform.position);
        Type("wait 40");                                           // ...and comes back to its end, the pier
        Assert.True((Boat.instance.transform.position - new Vector3(36, 0, 20)).magnitude < 0.01f);
        Type("tap Desk_ship#55");
        Assert.Contains("The boat is away", Type("show GUI/SoaringText"));
        Type("wait 1800");                                         // new crates after the boat's regeneration time
        Type("tap Desk_ship#55");
        Assert.Contains("crates0", Type("show GUI/UIBoatInterface"));
        Assert.Empty(Runtime.Errors);
    }
}
