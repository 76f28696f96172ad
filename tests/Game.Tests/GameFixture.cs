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

    // Plays the opening tutorial through as a player does: Next, Next, the mushroom, Next, Next.
    protected void FinishTutorial()
    {
        foreach (var line in new[] { "wait 2", "click GUI/UITutorialInterface/nextButton", "wait 1", "click GUI/UITutorialInterface/nextButton", "wait 1",
            "tap Mushroom#43", "wait 3", "click GUI/UITutorialInterface/nextButton", "wait 6", "click GUI/UITutorialInterface/nextButton", "wait 3" })
            Assert.DoesNotContain("error", Type(line));
    }

    public void Dispose()
    {
        if (Directory.Exists(SaveDir)) Directory.Delete(SaveDir, true);
    }
}
