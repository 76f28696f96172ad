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
        Player.Current.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 234, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);
        var city = Type("show Player");
        Assert.False(Commands.Execute("quit", new System.IO.StringWriter()));

        Scene.Setup();
        Type("wait 1");
        Assert.Equal(1234, Player.Current.Items.ItemCount(ItemDatabase.instance.basicCurrencyId));
        Assert.Contains("coinsCountText \"1234\"", Type("show GUI/MainInterface"));
        Assert.Equal(city.Split('\n').Where(l => l.Contains('#')).Select(l => l.Trim()),
            Type("show Player").Split('\n').Where(l => l.Contains('#')).Select(l => l.Trim()));
        Assert.Empty(Runtime.Errors);
    }
}
