// Quests, orders and deliveries as a player plays them (issue 8, jobs 1-4).
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Quests, orders and citizens are played through typed UI commands, while Gain supplies the goods
/// a player would otherwise have to produce.
/// </summary>
public class QuestTests : GameTest
{
    /// <summary>
    /// This is the button of the first active quest in the HUD's quest list.
    /// </summary>
    const string QuestButton = "GUI/MainInterface/questGuiList/container/UiActiveQuestButton0/button";

    // The opening tutorial played through: Granny's dialogs, the mushroom, her reward.
    static void Gain(int id, int count) =>
        Player.Current.Items.AddItem(id, count, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);

    [Fact]
    public void StoryQuestBeginsShowsItsProgressPaysItsRewardOnceAndSurvivesARestart()
    {
        FinishTutorial();
        Type("click GUI/MainInterface/QuestNotification/Panel");
        Type("wait 2");
        Type("click " + QuestButton);
        Type("wait 1");
        var window = Type("show GUI/QuestsInterface");
        Assert.Contains("The first harvest", window);
        Assert.Contains("itemProgress \"0/5\"", window);
        Assert.Contains("infoButton [button]", window);
        // The window is closed through its reward button while the quest stands at 0/5.
        Type("click GUI/QuestsInterface/takeRewardButton");
        Type("wait 1");

        Gain(10, 2);                                  // two wheat harvested
        // The quest is saved at 2/5, and the reload must bring back exactly that progress.
        Assert.False(Commands.Execute("quit", new System.IO.StringWriter()));
        Scene.Setup();
        Type("wait 3");
        Type("click " + QuestButton);
        Type("wait 1");
        Assert.Contains("itemProgress \"2/5\"", Type("show GUI/QuestsInterface"));
        Type("click GUI/QuestsInterface/takeRewardButton");
        Type("wait 1");

        Gain(10, 3);
        int coins = Player.Current.Items.ItemCount(1);
        Type("click " + QuestButton);
        Type("wait 1");
        window = Type("show GUI/QuestsInterface");
        Assert.Contains("itemProgress \"5/5\"", window);
        Assert.DoesNotContain("takeRewardButton [button] \"Ok\"", window);
        // The log is cleared so the error check below sees only what the claim itself logged.
        UnityEngine.Debug.Logged.Clear();
        Type("click GUI/QuestsInterface/takeRewardButton");
        Type("wait 1");
        Assert.DoesNotContain("UiActiveQuestButton", Type("show GUI/MainInterface/questGuiList"));   // claimed: off the list at once
        Assert.DoesNotContain(UnityEngine.Debug.Logged, l => l.StartsWith("Error"));
        Type("wait 2");
        // The quest pays 60 coins, and the total is checked again three seconds later to show the
        // reward is paid only once.
        Assert.Equal(coins + 60, Player.Current.Items.ItemCount(1));
        Assert.True(Player.Current.Quests.IsComplete(QuestDatabase.Instance[10]));
        Type("wait 3");
        Assert.Equal(coins + 60, Player.Current.Items.ItemCount(1));

        Type("click GUI/MainInterface/QuestNotification/Panel");   // the flour quest (11) first waits until the
        Type("wait 1");                                             // stall's customer's order can be filled
        // Quest 11 holds at TutorialConditionQuestDone until the customer's order can be filled.
        // Gaining the order's goods and then 2 flour moves it on to QuestLogicQuestsComplete.
        var bakery = Player.Current.Quests.GetActive(QuestDatabase.Instance[11]).Active;
        var order = Player.Current.Entities.GetEntities<EntityCustomer>().Single().Quest.tasks;
        Assert.IsType<TutorialConditionQuestDone>(bakery.CurrentStage);
        foreach (var task in order) Gain(task.itemID, task.itemCount);
        Gain(11, 2);                                                // then the flour: on to serving customers
        Assert.IsType<QuestLogicQuestsComplete>(bakery.CurrentStage);

        // The exact-type check leaves out every EntityCitizen subclass, so the pick is a plain
        // citizen that is waiting with a quest.
        var citizen = Player.Current.Entities.GetEntities<EntityCitizen>().First(c => c.GetType() == typeof(EntityCitizen) && c.IsWaitingForQuest);
        foreach (var task in citizen.Quest.tasks) Gain(task.itemID, task.itemCount);
        Type("tap " + citizen.ViewGameObject.name);
        Type("wait 1");
        Type("drag GUI/UIMobsInterface/taskItems/DragItemPrefab " + citizen.ViewGameObject.name);
        Type("wait 1");
        Type("click " + QuestButton);
        Type("wait 1");
        // Serving one citizen moves the objective to 1 of 2, not further.
        Assert.Contains("itemProgress \"1/2\"", Type("show GUI/QuestsInterface"));   // one served citizen counts once
        Assert.Empty(Runtime.Errors);
    }
    [Fact]
    public void AQuestHeldAtAStepBeforeItsRewardStaysOpenWhenItsObjectivesAreMet()
    {
        FinishTutorial();
        // Removing every item of the customer's order makes that order impossible to fill.
        var order = Player.Current.Entities.GetEntities<EntityCustomer>().Single().Quest.tasks;
        foreach (var task in order)                                  // the stall's customer's order cannot be filled
            Player.Current.Items.RemoveItem(task.itemID, Player.Current.Items.ItemCount(task.itemID), null, StatisticTag.QUEST);
        // The quit writes the save that is then edited in place before Scene.Setup.
        Type("quit");
        // The flour quest (11) resumed at its customer step (1), both its objectives met.
        var save = System.IO.Path.Combine(SaveDir, "data_0.json");
        System.IO.File.WriteAllText(save, System.IO.File.ReadAllText(save).Replace("\"str\":{\"c\":[],\"s\":[]}",
            "\"str\":{\"c\":[10],\"s\":[{\"_i\":11,\"a\":0,\"d\":{\"i\":1,\"o\":[{\"c\":true,\"d\":{\"p\":2}},{\"c\":true,\"d\":{\"p\":2}}]}}]}"));
        Scene.Setup();
        Type("wait 3");
        int coins = Player.Current.Items.ItemCount(1);
        Type("click " + QuestButton);
        Type("wait 1");
        Type("click GUI/QuestsInterface/takeRewardButton");
        Type("wait 3");
        // The reward click pays nothing, and the quest stays in the list.
        Assert.Equal(coins, Player.Current.Items.ItemCount(1));
        Assert.Contains("UiActiveQuestButton0", Type("show GUI/MainInterface/questGuiList"));   // still open

        foreach (var task in order) Gain(task.itemID, task.itemCount);   // the customer's order can be filled: on to the reward
        Type("click " + QuestButton);
        Type("wait 1");
        Type("click GUI/QuestsInterface/takeRewardButton");
        Type("wait 6");
        // Once the order can be filled, the reward click pays 100 coins and quest 11 is complete.
        Assert.Equal(coins + 100, Player.Current.Items.ItemCount(1));
        Assert.True(Player.Current.Quests.IsComplete(QuestDatabase.Instance[11]));
        Assert.Empty(Runtime.Errors);
    }

    [Fact]
    public void CitizenOpensItsQuestOnTapIsPaidByDraggingTheGoodsAndRefuseDropsAQuest()
    {
        FinishTutorial();
        var citizen = Player.Current.Entities.GetEntities<EntityCitizen>().First(c => c.GetType() == typeof(EntityCitizen) && c.IsWaitingForQuest);
        var name = citizen.ViewGameObject.name;
        var task = citizen.Quest.tasks[0];
        // Rewards are keyed by item id, so rewards[1] is the reward in item 1, compared below with
        // ItemCount(1).
        var rewards = citizen.Quest.rewards.ToDictionary(r => r.itemID, r => r.itemCount);
        var sold = citizen.Quest;
        QuestInfo soldSeen = null, rejectedSeen = null;
        // The handlers capture the quest passed to the static sold and rejected events, so the
        // test can check which quest reached the listeners.
        EntityCitizen.OnGlobalSold += (c, q) => soldSeen = q;
        EntityCitizen.OnGlobalRejected += (c, q) => rejectedSeen = q;
        Type("tap " + name);
        Type("wait 1");
        var window = Type("show GUI/UIMobsInterface");
        Assert.Contains("countText \"" + Player.Current.Items.ItemCount(task.itemID) + "/" + task.itemCount + "\"", window);
        Assert.Contains("bubbleText \"Rewards\"", window);
        Type("click GUI/UIMobsInterface/waitButton");
        // After waitButton the window is gone, and "show" answers with an error.
        Assert.StartsWith("error:", Type("show GUI/UIMobsInterface"));

        Gain(task.itemID, task.itemCount);
        int goods = Player.Current.Items.ItemCount(task.itemID);
        int coins = Player.Current.Items.ItemCount(1);
        Type("tap " + name);
        Type("wait 1");
        Type("drag GUI/UIMobsInterface/taskItems/DragItemPrefab " + name);
        Type("wait 2");
        // Dragging the goods takes exactly the task's count of them and pays the reward;
        // afterwards the citizen holds no quest.
        Assert.Equal(goods - task.itemCount, Player.Current.Items.ItemCount(task.itemID));
        Assert.Equal(coins + rewards[1], Player.Current.Items.ItemCount(1));
        Assert.Null(citizen.Quest);
        Assert.Same(sold, soldSeen);                                 // the sold quest reaches its listeners

        var other = Player.Current.Entities.GetEntities<EntityCitizen>().First(c => c.GetType() == typeof(EntityCitizen) && c.IsWaitingForQuest);
        var refused = other.Quest;
        Type("tap " + other.ViewGameObject.name);
        Type("wait 1");
        // Refusing leaves the citizen no longer waiting, passes its quest to the rejected event,
        // and pays nothing.
        Type("click GUI/UIMobsInterface/noButton");
        Type("wait 1");
        Assert.False(other.IsWaitingForQuest);
        Assert.Same(refused, rejectedSeen);
        Assert.Equal(coins + rewards[1], Player.Current.Items.ItemCount(1));
        Assert.Empty(Runtime.Errors);
    }

    // An order generator's draw past its last range (float drift after Use leaves MaxWeight above it) takes that range,
    // and a target off its request list gives no quests.
    [Fact]
    public void AGeneratorsDrawPastItsLastRangeTakesItAndATargetOffItsListGivesNoQuests()
    {
        // This runs on a fresh game without finishing the tutorial.
        Type("wait 1");
        var generator = (TaskData)TaskDatabase.instance[1];
        var list = generator.RequestList.ParseList();
        // Scaling MaxWeight by a million puts almost every draw past the last range, yet the draw
        // must still end, on the list's last entry.
        list.MaxWeight *= 1000000;
        // The draw runs as a task so that one which never ends fails the five-second Wait instead
        // of hanging the run.
        var pick = System.Threading.Tasks.Task.Run(() => generator.RequestList.FindRandom(list));
        Assert.True(pick.Wait(5000));
        Assert.Same(list.List.Last(), pick.Result);
        // GenerateMulti for item 1, which is not on the request list, must yield no quests.
        Assert.Empty(generator.GenerateMulti((ItemData)ItemDatabase.instance[1]));
    }
}
