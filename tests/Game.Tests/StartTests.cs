/*
 * Runs the game through its text console: one test feeds Program.Main a scripted input and checks
 * the exit code, clock and printed scene, the other sends bad commands through Type and expects
 * one-line errors while later commands still work.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartRunsFramesPrintsTheSceneAndQuits()
    {
        var output = new StringWriter();
        var console = Console.Out;
        // The last show comes after quit, so exactly two GUI lines are expected; a third would
        // mean input was read past quit.
        Console.SetIn(new StringReader("show\nwait 2\nshow\nquit\nshow\n"));
        Console.SetOut(output);
        int rc;
        try { rc = Program.Main(); }
        finally { Console.SetOut(console); }

        Assert.Equal(0, rc);
        Assert.True(Time.time >= 2.5f);
        var lines = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(2, lines.Count(l => l.TrimEnd() == "GUI"));
    }

    [Fact]
    public void UnknownCommandsAndPathsPrintOneLineErrorAndTheLoopGoesOn()
    {
        Assert.StartsWith("error: unknown command", Type("jump GUI"));
        Assert.StartsWith("error: no such object", Type("click GUI/Nothing"));
        Assert.StartsWith("error: no such map object", Type("tap Nowhere"));
        Assert.StartsWith("error: unknown command", Type("wait soon"));
        Assert.StartsWith("GUI", Type("show GUI"));
    }
}
