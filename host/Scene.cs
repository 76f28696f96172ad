// The game's first scene, as the Unity player loads it: the root objects with the game's own classes,
// their serialized fields filled from data/. Program and the tests both start the game through Setup.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

public static class Scene
{
    public const float FrameTime = 1f / 30f;

    public static string DataDir
    {
        get
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (Directory.Exists(Path.Combine(dir.FullName, "src")) && Directory.Exists(Path.Combine(dir.FullName, "host")))
                        return Path.Combine(dir.FullName, "data");
            throw new DirectoryNotFoundException("the game's folder (src/, host/, data/) not found");
        }
    }

    // Fills a scene object's serialized fields from data/<file>.json, where the file exists.
    public static T Load<T>(T target, string file) where T : class
    {
        var path = Path.Combine(DataDir, file + ".json");
        if (File.Exists(path)) JsonUtility.FromJsonOverwrite(File.ReadAllText(path), target);
        return target;
    }

    // Creates a root object whose components get their data before they wake, as a loaded scene's do.
    public static GameObject Root(string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        foreach (var type in components) Load(go.AddComponent(type), type.Name);
        go.SetActive(true);
        return go;
    }

    public static void Setup()
    {
        Runtime.Reset();
        Root("Main Camera", typeof(Camera)).tag = "MainCamera";
        Root("EventSystem", typeof(EventSystem));
        Root("GUI", typeof(Canvas));
        Runtime.Step(FrameTime);
    }
}
