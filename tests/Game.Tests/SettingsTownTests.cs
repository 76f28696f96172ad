/*
 * Covers the settings window, the friends window and social quest, the daily bonus and rate
 * prompt, and town traffic, all driven by typed commands. Returning makes a returning player at a
 * chosen level by editing the save after a quit and reloading it. The town-life test runs on a
 * fresh game and watches cars and citizens over many seconds of game time.
 */
using System;
using System.IO;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Issue 9, jobs 3-6: settings, friends and the social quest, the rate prompt and daily bonus, town life.
public class SettingsTownTests : GameTest
{
    // A returning player: the saved game at the given level with the opening quest (the tutorial) done.
    void Returning(int level, int experience = 0)
    {
        Type("wait 1");
        // The quit writes data_0.json, which the following steps rewrite.
        Commands.Execute("quit", new StringWriter());
        var path = Path.Combine(SaveDir, "data_0.json");
        // Both "lvl" and "rl" get the new level, and an entry with id 3 holding the experience
        // count is appended after the id 2 entry.
        var save = File.ReadAllText(path)
            .Replace("\"lvl\":1,\"rl\":1", $"\"lvl\":{level},\"rl\":{level}")
            .Replace("{\"i\":2,\"c\":25}", "{\"i\":2,\"c\":25},{\"i\":3,\"c\":" + experience + "}");
        // Everything from "spc" up to ",\"drep\"" is replaced with a block whose c list holds 1.
        // Both keys must be present with spc first; otherwise the Substring calls throw.
        int spc = save.IndexOf("\"spc\":{", StringComparison.Ordinal), drep = save.IndexOf(",\"drep\"", StringComparison.Ordinal);
        File.WriteAllText(path, save.Substring(0, spc) + "\"spc\":{\"c\":[1],\"s\":[]}" + save.Substring(drep));
        // The data_0 entry in PlayerPrefs is cleared before the reload, and the level assert then
        // confirms the edited file was read.
        PlayerPrefs.DeleteKey("data_0");
        Scene.Setup();
        Type("wait 1");
        Assert.Equal(level, Player.Current.level);
    }

    [Fact]
    public void SettingsSwitchTheLanguageShowTheBundleInfoAndOpenTheForumAndTheReportMail()
    {
        FinishTutorial();
        Type("click GUI/MainInterface/settingsButton");
        Type("click GUI/UISettingsInterface/rusButton");
        Assert.Equal(LanguageCode.RU, Language.CurrentLanguage);
        // Only the chosen language's button shows okImage.
        Assert.Contains("okImage", Type("show GUI/UISettingsInterface/rusButton"));
        Assert.DoesNotContain("okImage", Type("show GUI/UISettingsInterface/engButton"));
        Type("click GUI/UISettingsInterface/facebookButton");
        // Below level 4 the social button shows only a soaring text asking for that level, already
        // in Russian.
        Assert.Contains("\"Нужен уровень 4\"", Type("show GUI/SoaringText"));

        Type("click GUI/UISettingsInterface/infoButton");
        Assert.Contains("infoText \"com.mimenia.town GOOGLE v1.0 (Android)\"", Type("show GUI/UISystemInfo"));
        Type("click GUI/UISystemInfo/closeButton");     // the backdrop goes back directly under the settings
        // After the system info closes, WindowBackground must sit directly below the settings
        // window in sibling order.
        Assert.Equal(GameObject.Find("GUI/UISettingsInterface").transform.GetSiblingIndex() - 1, GameObject.Find("GUI/WindowBackground").transform.GetSiblingIndex());
        Debug.Logged.Clear();
        Type("click GUI/UISettingsInterface/forumButton");
        Type("click GUI/UISettingsInterface/helpButton");
        Assert.Contains(Debug.Logged, l => l.Contains("OpenURL https://www.facebook.com/groups/mimenia.town"));
        // The help button's mail link is unescaped before checking that it carries the user id in
        // its subject, the Russian prompt and the bundle info.
        var mail = Uri.UnescapeDataString(Debug.Logged.Single(l => l.Contains("OpenURL mailto:")));
        Assert.Contains("mailto:support@mimenia.com?subject=help to " + Player.Current.UserId, mail);
        Assert.Contains("Опишите проблему здесь:", mail);
        Assert.Contains("com.mimenia.town GOOGLE v1.0", mail);
        Assert.Empty(Runtime.Errors);
    }

    [Fact]
    public void FriendsWindowOpensSignInIsRefusedAndTheSocialQuestGivesNoSignInStage()
    {
        Returning(4);
        Type("click GUI/MainInterface/friendsButton");
        Assert.Contains("loginPanel", Type("show GUI/UIFriendsInterface"));
        Type("click GUI/UIFriendsInterface/loginPanel/facebookButton");
        Assert.Contains("facebookButton [button]", Type("show GUI/UIFriendsInterface/loginPanel"));
        // After the failed sign-in the login panel still offers its button and the failure is
        // logged.
        Assert.Contains(Debug.Logged, l => l.Contains("Facebook sign-in failed"));
        Type("click GUI/UIFriendsInterface/closeButton");

        Type("click GUI/MainInterface/fbButton");
        var quest = Type("show GUI/UISuperFriendly");
        Assert.Contains("buttonText \"Sign in with Facebook\"", quest);
        Type("click GUI/UISuperFriendly/buttons0/button");
        Type("click GUI/UISuperFriendly/buttons1/button");
        // Without sign-in the social quest stays at stage 0 and the gems stay at 25.
        Assert.Equal(0, UISuperFriendly.QuestStage);
        Assert.Equal(25, Player.Current.Items.ItemCount(Player.Current.Items.Gems.id));
        Assert.Empty(Runtime.Errors);
    }

    [Fact]
    public void DailyBonusOpensOnceThenTheRatePromptAndNeitherComesBackAfterARestart()
    {
        Returning(6, 20);
        Type("wait 3");
        Assert.Contains("dayText \"Day 1\"", Type("show GUI/UIDailyBonus"));
        Type("click GUI/UIDailyBonus/collectButton");
        // The day 1 bonus raises the 1000 coins to 1100.
        Assert.Equal(1100, Player.Current.Items.ItemCount(Player.Current.Items.Coins.id));
        Type("wait 6");
        Type("click GUI/UISuperOfferInterface/closeButton"); // the special offer, where one came first
        Type("wait 1");
        Assert.Contains("voteButton [button]", Type("show GUI/UIVoteInterface"));
        Debug.Logged.Clear();
        Type("click GUI/UIVoteInterface/voteButton");
        Assert.Contains(Debug.Logged, l => l.Contains("OpenURL market://details?id=com.mimenia.town"));
        // After voting, the rate prompt is gone.
        Assert.StartsWith("error", Type("show GUI/UIVoteInterface"));
        Commands.Execute("quit", new StringWriter());

        Scene.Setup();
        Type("wait 10");
        // Coins are changed after the reload, and neither the bonus nor the prompt may come back.
        Player.Current.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 5, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);
        Type("wait 6");
        Assert.StartsWith("error", Type("show GUI/UIDailyBonus"));
        Assert.StartsWith("error", Type("show GUI/UIVoteInterface"));
        Assert.Empty(Runtime.Errors);
    }

    [Fact]
    public void CarsDriveToABuildingAndLeaveCitizensSpawnToTheirCapAndWalkWithTheirLooks()
    {
        Type("wait 4");
        var car = (TownUnit)CarSpawner.Instance.Existing.First();
        Assert.Contains(car.name, Type("show Mobs"));
        Assert.True(car.IsMoving && car.appearance.IsMoving);
        Vector3? stoppedAt = null;
        bool lookStopped = false, left = false;
        car.OnStop += u =>
        {
            // Only the car's first stop is recorded, because a reused car comes round again and
            // fires the event again.
            if (stoppedAt != null) return; // its first trip; a reused car comes round again
            stoppedAt = u.transform.position;
            lookStopped = !u.appearance.IsMoving;
            // Leaving means the car is no longer in Existing and its GameObject is inactive.
            left = !CarSpawner.Instance.Existing.Contains(u) && !u.gameObject.activeSelf;
        };
        Type("wait 30");
        Assert.True(Vector3.Distance(CarSpawner.Instance.OutPoint, stoppedAt.Value) < 0.01f);
        Assert.True(lookStopped && left);

        var citizens = UnityEngine.Object.FindObjectsOfType<TownUnit>()
            .Where(u => u.GetComponent<EntityView>() != null && u.GetComponent<EntityView>().Entity is EntityCitizen && u.GetComponent<EntityView>().Entity.EntityData.Category == EntityCategory.Customer).ToList();
        // Only customer-category citizens are counted, and their number must reach MaxMobsFinal
        // for the player.
        Assert.Equal(CitizenSpawner.Instance.MaxMobsFinal(Player.Current), citizens.Count);
        bool sawWalk = false, sawStop = false;
        citizens.ForEach(c => c.OnStop += u => sawStop = true);
        var moved = new System.Collections.Generic.HashSet<TownUnit>();
        for (int i = 0; i < 40; i++)
        {
            var before = citizens.Select(c => c.transform.position).ToList();
            Type("wait 1");
            sawWalk |= citizens.Any(c => c.IsMoving && ((UnitAppearance2DSpine)c.appearance).Skeleton.AnimationName == "walk");
            // Moves are counted only in the last 20 of the 40 seconds, so every citizen must still
            // be moving once the spawning has settled.
            if (i >= 20) moved.UnionWith(citizens.Where(c => c.transform.position != before[citizens.IndexOf(c)]));
        }
        Assert.True(sawWalk && sawStop);
        Assert.Equal(citizens.Count, moved.Count);   // none stands on one spot for good
        var walker = UnityEngine.Object.FindObjectsOfType<TownUnit>().First(u => u.IsMoving && u.appearance is UnitAppearance2DSpine);
        walker.Stop();
        Assert.Equal("idle", ((UnitAppearance2DSpine)walker.appearance).Skeleton.AnimationName);   // stopped: an idle clip of its look

        // A level up keeps the cars on their way; the tutorial's guided steps stop the spawner and take its walkers away,
        // and a level up meanwhile brings none back.
        for (int i = 0; i < 60 && CarSpawner.Instance.Existing.Count == 0; i++) Type("wait 1");
        var driving = CarSpawner.Instance.Existing.ToList();
        Player.Current.Items.AddItem(ItemDatabase.instance.expId, 100, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);
        Assert.NotEmpty(driving);
        // Adding 100 experience must leave the same cars on their way.
        Assert.Equal(driving, CarSpawner.Instance.Existing);
        // Walkers adds up the entity lists for 83 and 84.
        int Walkers() => Player.Current.Entities.GetEntities(83).Count + Player.Current.Entities.GetEntities(84).Count;
        // Two clicks on next move the tutorial into its guided steps, which disable the citizen
        // spawner and remove every walker.
        Type("click GUI/UITutorialInterface/nextButton");
        Type("click GUI/UITutorialInterface/nextButton");
        Type("wait 1");
        Assert.False(CitizenSpawner.Instance.IsEnabled);
        Assert.Equal(0, Walkers());
        // 300 more experience and eight seconds of play must still bring no walker back.
        Player.Current.Items.AddItem(ItemDatabase.instance.expId, 300, null, StatisticTag.QUEST, ProcessMethod.Force, DisplayType.Hidden);
        Type("wait 8");
        Assert.Equal(0, Walkers());
        Assert.Empty(Runtime.Errors);
    }
}
