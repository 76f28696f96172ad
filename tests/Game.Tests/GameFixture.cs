// The game as the start joins it: each test sets up the scene afresh, in a save folder of its own.
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string SaveDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", SaveDir);
        Scene.Setup();
    }

    // Types one command line; returns what the game printed.
    protected string Type(string line)
    {
        var output = new StringWriter();
        Commands.Execute(line, output);
        return output.ToString();
    }

    // Plays the opening tutorial through as a player does: Next, Next, then the rest (TutorialFromMushroom).
    protected void FinishTutorial()
    {
        Play("wait 2", Next, "wait 1", Next, "wait 1");
        TutorialFromMushroom();
    }

    const string Next = "click GUI/UITutorialInterface/nextButton", Recipe = "drag GUI/UIProduceInterface/RecieptItems/DragItemPrefab Bakery#27";

    // The tutorial from its mushroom on: the mushroom, the guided job at the bakery (started, sped up for a gem, its flour
    // collected), Next, the drag animation's OK, the guided purchase (the shop, its decorations, a flowerbed dropped on 5,10),
    // Next, a tap on the town (the gift), the people button and a tap beside its window, Next.
    protected void TutorialFromMushroom() => Play("tap Mushroom#43", "wait 3",
        "tap Bakery#27", "wait 1", Recipe, "wait 1", "tap Bakery#27", "wait 1", "click GUI/UIProgressInterface/speedUpButton", "wait 1",
        "tap Bakery#27", "wait 1", Recipe, "wait 3", Next, "wait 1", "click GUI/UITraningAnim/okButton", "wait 1",
        "click GUI/MainInterface/shopButton", "wait 1", "click GUI/ShopWindow/tabs/TabItem4", "wait 1", "drag GUI/ShopWindow/items/Content/ShopItem0 5,10",
        "wait 3", Next, "wait 1", "tap area_town", "wait 6",
        "click GUI/MainInterface/peopleButton", "wait 1", "click GUI/WindowBackground", "wait 2", Next, "wait 3");

    void Play(params string[] lines)
    {
        foreach (var line in lines)
            Assert.DoesNotContain("error", Type(line));
    }

    public void Dispose()
    {
        if (Directory.Exists(SaveDir)) Directory.Delete(SaveDir, true);
    }
}
