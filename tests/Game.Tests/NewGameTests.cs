/*
 * Checks a fresh game with the tutorial left unfinished: the opening city, the tutorial greeting
 * and the HUD's starting values. It also checks that quitting saves and Scene.Setup reloads the
 * same coins and entity lines. Last, it plays several quit-and-reload cycles and checks that
 * entity ids never repeat.
 */
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine.StandIn;
using Xunit;

public class NewGameTests : GameTest
{
    [Fact]
    public void NewGameBuildsTheOpeningCityOpensTheTutorialAndShowsTheHud()
    {
        // FinishTutorial is not called, so the tutorial window is still open when it is read.
        Type("wait 1");
        var city = Type("show Player");
        Assert.Contains("Storage#21", city);
        Assert.Contains("Bakery#27", city);
        Assert.Contains("Welcome to your new town", Type("show GUI/UITutorialInterface"));
        var hud = Type("show GUI/MainInterface");
        Assert.Contains("coinsCountText \"1000\"", hud);
        Assert.Contains("crystalCountText \"25\"", hud);
        Assert.Contains("cityNameText \"New City\"", hud);
        Assert.Empty(Runtime.Errors);
    }

    [Fact]
    public void QuitSavesAndTheNextStartLoadsTheSameGame()
    {
        Type("wait 1");
        // 234 added to the 1000 starting coins gives the 1234 expected after the reload.
        Player.Current.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 234, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);
        var city = Type("show Player");
        // The test needs Execute to return false for "quit"; the command's printed output goes to
        // a throwaway writer.
        Assert.False(Commands.Execute("quit", new System.IO.StringWriter()));

        Scene.Setup();
        Type("wait 1");
        Assert.Equal(1234, Player.Current.Items.ItemCount(ItemDatabase.instance.basicCurrencyId));
        Assert.Contains("coinsCountText \"1234\"", Type("show GUI/MainInterface"));
        // Only lines containing '#' are compared, which are the entity lines carrying ids, trimmed
        // and in order, so the reloaded city must match the saved one entry for entry.
        Assert.Equal(city.Split('\n').Where(l => l.Contains('#')).Select(l => l.Trim()),
            Type("show Player").Split('\n').Where(l => l.Contains('#')).Select(l => l.Trim()));
        Assert.Empty(Runtime.Errors);
    }

    // Granny, the frog and the pirate are temporary defaults that come back with their own ids: over restarts the
    // walkers and buildings that take freed ids never share one with another entity.
    [Fact]
    public void OverRestartsNoIdIsHandedOutTwice()
    {
        FinishTutorial();
        // Each of the three cycles plays 30 seconds, then quits and reloads, so walkers and
        // buildings get repeated chances to take freed ids.
        for (int restart = 0; restart < 3; restart++)
        {
            Type("wait 30");
            Assert.False(Commands.Execute("quit", new System.IO.StringWriter()));
            Scene.Setup();
        }
        Type("wait 30");
        var ids = Player.Current.Entities.GetEntities().Select(e => e.ID).ToList();
        // The distinct count equals the full count only when no id appears twice.
        Assert.Equal(ids.Count, ids.Distinct().Count());
        Assert.Empty(Runtime.Errors);
    }
}
