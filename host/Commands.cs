// The typed commands, one a line, as a player's touches: click, drag, tap, wait, show, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static class Commands
{
    // Plays one command; false once the game has quit.
    public static bool Execute(string line, TextWriter output)
    {
        var args = Split(line);
        if (args.Count == 0) return true;
        try
        {
            switch (args[0])
            {
                case "click" when args.Count == 2: Click(Find(args[1])); break;
                case "drag" when args.Count == 3: DragTo(Find(args[1]), args[2]); break;
                case "tap" when args.Count == 2: Tap(FindMapObject(args[1])); break;
                case "type" when args.Count == 3: TypeText(Find(args[1]), args[2]); break;
                case "wait" when args.Count == 2 && float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var s) && s >= 0:
                    Runtime.Run(s, Math.Max(Scene.FrameTime, s / 600f)); return true;
                case "show" when args.Count <= 2: Show(args.Count == 2 ? Find(args[1]) : null, output); return true;
                case "quit" when args.Count == 1: Runtime.Quit(); return false;
                default: output.WriteLine("error: unknown command: " + line.Trim()); return true;
            }
            Runtime.Step(Scene.FrameTime);
        }
        catch (CommandException ex) { output.WriteLine("error: " + ex.Message); }
        return true;
    }

    class CommandException : Exception { public CommandException(string message) : base(message) { } }

    static List<string> Split(string line)
    {
        var args = new List<string>();
        var current = new StringBuilder();
        bool quoted = false, any = false;
        foreach (var ch in line)
        {
            if (ch == '"') { quoted = !quoted; any = true; }
            else if (char.IsWhiteSpace(ch) && !quoted) { if (any) args.Add(current.ToString()); current.Clear(); any = false; }
            else { current.Append(ch); any = true; }
        }
        if (any) args.Add(current.ToString());
        return args;
    }

    // A path of names from a root object, as shown by `show`.
    public static GameObject Find(string path)
    {
        var parts = path.Trim('/').Split('/', 2);
        foreach (var root in Runtime.Roots())
        {
            if (root.name != parts[0] || !root.activeInHierarchy) continue;
            var t = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
            if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
        }
        throw new CommandException("no such object: " + path);
    }

    static GameObject FindMapObject(string name) =>
        GameObject.Find(name) ?? Nth(name) ?? throw new CommandException("no such map object: " + name);

    // `name[N]`: the Nth (from 0) of the shown objects sharing that name under one parent (the train's carriages).
    static GameObject Nth(string name)
    {
        var open = name.LastIndexOf('[');
        if (open < 0 || !name.EndsWith("]") || !int.TryParse(name.Substring(open + 1, name.Length - open - 2), out var n)) return null;
        var first = GameObject.Find(name.Substring(0, open));
        if (first == null || first.transform.parent == null) return n == 0 ? first : null;
        return first.transform.parent.Cast<Transform>().Select(t => t.gameObject)
            .Where(g => g.name == first.name && g.activeInHierarchy).ElementAtOrDefault(n);
    }

    // A drop on a map point `x,z` (a free spot of the ground) is a drop on a marker standing there.
    static void DragTo(GameObject source, string target)
    {
        var xz = target.Split(',');
        if (xz.Length == 2 && float.TryParse(xz[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
            && float.TryParse(xz[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var z))
        {
            var point = new GameObject("map point " + target);
            point.transform.position = new Vector3(x, 0f, z);
            try { Drag(source, point); }
            finally { UnityEngine.Object.Destroy(point); }
        }
        else Drag(source, FindTarget(target));
    }

    static GameObject FindTarget(string pathOrName)
    {
        try { return Find(pathOrName); }
        catch (CommandException) { return FindMapObject(pathOrName); }
    }

    static Vector2 ScreenPoint(GameObject go)
    {
        if (go.GetComponentInParent<Canvas>() != null || Camera.main == null) return go.transform.position;
        return Camera.main.WorldToScreenPoint(go.transform.position);
    }

    static PointerEventData Pointer(GameObject go)
    {
        var position = ScreenPoint(go);
        Input.mousePosition = position;
        return new PointerEventData(EventSystem.current) { position = position, pressPosition = position };
    }

    static void Click(GameObject go)
    {
        var data = Pointer(go);
        ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
    }

    // A touch on the map at the object's screen point, through the camera's own click handling (its locks and OnClick).
    static void Tap(GameObject go)
    {
        if (GameCamera.instance == null) { Click(go); return; }
        GameCamera.instance.Click(Pointer(go).position);
    }

    // Typed text in an input field, as the keyboard leaves it.
    static void TypeText(GameObject go, string text) =>
        (go.GetComponent<InputField>() ?? throw new CommandException("not an input field: " + go.name)).text = text;

    static bool OnMap(GameObject go) => go.GetComponentInParent<Canvas>() == null && GameCamera.instance != null;

    // A drag on the map goes through the camera's drag handling: it moves the map object under the finger (or the
    // building being placed) and drops it where the finger lifts, or scrolls.
    static void MapDrag(Vector2 from, Vector2 to)
    {
        var camera = GameCamera.instance;
        Input.mousePosition = from;
        camera.BeginDrag(from);
        for (int i = 1; i <= 3; i++)
        {
            var p = Vector2.Lerp(from, to, i / 3f);
            Input.mousePosition = p;
            camera.Drag(p, p - Vector2.Lerp(from, to, (i - 1) / 3f));
            Runtime.Step(Scene.FrameTime);
        }
        camera.EndDrag(to);
    }

    static void Drag(GameObject source, GameObject target)
    {
        if (OnMap(source)) { MapDrag(ScreenPoint(source), ScreenPoint(target)); return; }
        var data = Pointer(source);
        // The finger is down from the press to the lift: the game polls the button while it drags.
        Input.SetMouseButton(0, true);
        ExecuteEvents.ExecuteHierarchy(source, data, ExecuteEvents.pointerDownHandler);
        var dragged = ExecuteEvents.GetEventHandler<IBeginDragHandler>(source) ?? source;
        data.pointerDrag = dragged;
        ExecuteEvents.Execute(dragged, data, ExecuteEvents.beginDragHandler);
        Vector2 from = data.position, to = ScreenPoint(target);
        // Onto the map, the finger first pulls the UI object sideways out of its list to the screen's middle.
        Vector2 end = OnMap(target) ? new Vector2(Screen.width / 2f, from.y) : to;
        for (int i = 1; i <= 3; i++)
        {
            var p = Vector2.Lerp(from, end, i / 3f);
            data.delta = p - data.position;
            data.position = p;
            Input.mousePosition = p;
            ExecuteEvents.Execute(dragged, data, ExecuteEvents.dragHandler);
            Runtime.Step(Scene.FrameTime);
        }
        // The same finger goes on over the map with what it pulled out (a shop card's building) and lifts on the target.
        if (OnMap(target) && Mimenia.SDK.Entities.Map.HasInstance && Mimenia.SDK.Entities.Map.instance.CurrenltyDragged != null)
            MapDrag(data.position, to);
        // With nothing on the map under it (a fence card is laid on the house it lifts over) it just moves there.
        // Frames run as it goes, for the game that polls what is under the finger (a tool over debris, a recipe over
        // producers).
        else if (OnMap(target))
            for (int i = 1; i <= 3; i++)
            {
                Input.mousePosition = data.position = Vector2.Lerp(end, to, i / 3f);
                Runtime.Step(Scene.FrameTime);
            }
        // The finger lifts: as Unity's input module, pointer-up first, then drop and end-drag.
        Input.SetMouseButton(0, false);
        ExecuteEvents.ExecuteHierarchy(source, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dropHandler);
        ExecuteEvents.Execute(dragged, data, ExecuteEvents.endDragHandler);
    }

    // Prints the active objects under the path (all roots without one), with their texts and states: the screen.
    static void Show(GameObject root, TextWriter output)
    {
        foreach (var go in root != null ? new[] { root } : Runtime.Roots().Where(r => r.activeInHierarchy))
            Print(go, 0, output);
    }

    static void Print(GameObject go, int depth, TextWriter output)
    {
        var line = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
        foreach (var c in go.GetComponents<Component>())
            switch (c)
            {
                case InputField f: line.Append(" [input \"").Append(f.text).Append("\"]"); break;
                case Text t: line.Append(" \"").Append(t.text?.Replace("\n", "\\n")).Append('"'); break;
                case Button b: line.Append(b.interactable ? " [button]" : " [button, disabled]"); break;
                case Toggle t: line.Append(t.isOn ? " [on]" : " [off]"); break;
                case Slider s: line.Append(" [").Append(s.value.ToString("0.##", CultureInfo.InvariantCulture)).Append(']'); break;
            }
        output.WriteLine(line);
        foreach (Transform child in go.transform)
            if (child.gameObject.activeInHierarchy) Print(child.gameObject, depth + 1, output);
    }
}
