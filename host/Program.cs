// The start: sets up the first scene, runs its first frames, then plays typed commands one a line.
using System;
using UnityEngine.StandIn;

public static class Program
{
    public static int Main()
    {
        Scene.Setup();
        Runtime.Run(0.5f, Scene.FrameTime);
        string line;
        while ((line = Console.ReadLine()) != null)
            if (!Commands.Execute(line, Console.Out)) return 0;
        Runtime.Quit();
        return 0;
    }
}
