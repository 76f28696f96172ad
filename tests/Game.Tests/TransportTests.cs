/*
 * Plays the achievements flow through console commands: below level 5 the button only shows a
 * level hint, then experience and wheat are granted directly and one reward is claimed. LevelUpTo
 * adds experience and waits a frame each round until the level is reached.
 */
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine.StandIn;
using Xunit;

public class TransportTests : GameTest
{
    void LevelUpTo(int level)
    {
        while (Player.Current.level < level)
        {
            Player.Current.Items.AddItem(ItemDatabase.instance.expId, 100, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);
            Type("wait 1");
        }
    }

    [Fact]
    public void AchievementsHintTheLevelThenListProgressAndPayAFinishedOneOnce()
    {
        Type("wait 1");
        Type("click GUI/MainInterface/achievementsButton");
        Assert.Contains("Level 5 needed", Type("show GUI/SoaringText"));
        LevelUpTo(5);
        Player.Current.Items.AddItem(10, 20, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden); // a harvest of 20 wheat
        Type("click GUI/MainInterface/achievementsButton");
        Type("wait 1");
        var list = Type("show GUI/UIAchievementInterface");
        Assert.Contains("achievementTitle \"Baker\"", list);
        Assert.Contains("scoreCount \"0/10\"", list);
        var line = "GUI/UIAchievementInterface/achievementsPool/container/AchievementLine0";
        Assert.Contains("achievementTitle \"Farmer\"", Type("show " + line));
        int gems = Player.Current.Items.ItemCount(2);
        Type("click " + line + "/takeRewardButton");
        Type("wait 1");
        Assert.Equal(gems + 2, Player.Current.Items.ItemCount(2));
        // A second claim on the same line must print an error and leave the gem count unchanged,
        // so the reward pays once.
        Assert.Contains("error", Type("click " + line + "/takeRewardButton"));
        Assert.Equal(gems + 2, Player.Current.Items.ItemCount(2));
        // After the claim the list shows 20/100, counting the same 20 wheat added earlier.
        Assert.Contains("scoreCount \"20/100\"", Type("show GUI/UIAchievementInterface"));
        Assert.Empty(Runtime.Errors);
    }
}
