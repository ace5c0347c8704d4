// The host's part for src's own test components (TestPool, TestObjectPool, MicroActionTest,
// EventManagerTest, DebugOutputTest): it builds the scene each expects, as a Unity scene file would
// hold it, then runs frames on the engine stand-in. Each line of standard input is one user action
// applied on the next frame: "key <KeyCode>", "click <label>" or "text <string>".
using System;
using System.Collections.Generic;
using System.Reflection;
using SYDENOR;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Program holds one static table, _watched, which Main polls after every frame.
/// </summary>
static class Program
{
    const string Usage = "usage: dotnet run --project example -- <Scene> [frames]\n" +
        "scenes: TestPool[:ObtainBack|CullTest|AutoRecycleTest|LimitFIFOTest], TestObjectPool, MicroActionTest, EventManagerTest, DebugOutputTest";

    /// <summary>
    /// Each entry is a label and a reader of UI text. Only BuildDebugOutputTest adds entries, so
    /// the other scenes print nothing from this loop.
    /// </summary>
    static readonly List<(string label, Func<string> read)> _watched = new List<(string, Func<string>)>();

    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }
        // The optional second argument is the frame count, and 300 is used without it. int.Parse
        // throws on a non-number, so a bad count ends the run with an exception rather than the
        // usage text.
        int frames = args.Length > 1 ? int.Parse(args[1]) : 300;
        // A sub-mode may follow a colon: "TestPool:CullTest" splits into ["TestPool", "CullTest"].
        // Only the TestPool case reads the second part.
        var scene = args[0].Split(':');
        switch (scene[0])
        {
            case "TestPool":
                // Without a sub-mode TestPool runs ObtainBack. Enum.Parse is case-sensitive here
                // and throws on an unknown mode name.
                BuildTestPool(scene.Length > 1 ? (TestPool.TestMode)Enum.Parse(typeof(TestPool.TestMode), scene[1]) : TestPool.TestMode.ObtainBack);
                break;
            case "TestObjectPool":
                // _poolName is set in the setup callback, while the object is still inactive, so
                // it is in place before activation.
                Place<SObjectPool>("Objects", p => p._poolName = "Objects");
                Place<TestObjectPool>("TestObjectPool");
                break;
            case "MicroActionTest":
                Place<SMicroActionPool>("MicroActionPool");
                Place<MicroActionTest>("MicroActionTest");
                break;
            case "EventManagerTest":
                Place<EventManagerTest>("EventManagerTest");
                break;
            case "DebugOutputTest":
                BuildDebugOutputTest();
                break;
            default:
                Console.Error.WriteLine(Usage);
                return 2;
        }

        var actions = new Queue<string>();
        // Actions are read only when standard input is redirected, so an interactive terminal is
        // never waited on. All of them are read before the first frame, trimmed, and blank lines
        // are dropped.
        if (Console.IsInputRedirected)
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
                if (line.Trim().Length > 0) actions.Enqueue(line.Trim());
        }

        var shown = new Dictionary<string, string>();
        // Each frame applies at most one queued action, so actions beyond the frame count are
        // never applied. For input "key A" then "click Go", A is down in frame 1 and the Go click
        // lands in frame 2.
        for (int i = 0; i < frames; i++)
        {
            KeyCode? pressed = actions.Count > 0 ? Apply(actions.Dequeue()) : null;
            Engine.Step();
            // Releasing after Step puts the key into the up set, so GetKeyUp reports it during the
            // following frame. The key is held for exactly one frame.
            if (pressed.HasValue) Engine.ReleaseKey(pressed.Value);
            foreach (var (label, read) in _watched)
            {
                var text = read();
                // A label prints the first time it is read, and afterwards only when its text
                // differs from the last printed value.
                if (shown.TryGetValue(label, out var old) && old == text) continue;
                shown[label] = text;
                Console.WriteLine($"[{label}]\n{text}");
            }
        }
        return 0;
    }

    /// <summary>Applies one user action before the next frame; a pressed key is returned so it is released after that frame.</summary>
    static KeyCode? Apply(string action)
    {
        int space = action.IndexOf(' ');
        // The verb is the text before the first space and the argument is everything after it,
        // spaces included: "text hello world" gives "text" and "hello world". An action with no
        // space gets an empty argument.
        string verb = space < 0 ? action : action.Substring(0, space), arg = space < 0 ? "" : action.Substring(space + 1);
        switch (verb)
        {
            case "key":
                // Enum.Parse throws on an unknown key name, and that ends the run.
                var key = (KeyCode)Enum.Parse(typeof(KeyCode), arg);
                Engine.PressKey(key);
                return key;
            case "click":
                Engine.ClickButton(arg);
                break;
            case "text":
                // The text is written straight into the console's input field, found by object
                // name. In scenes without a DebugConsole object the action does nothing.
                var console = GameObject.Find("DebugConsole");
                if (console != null) console.GetComponent<SDebugConsole>()._input.text = arg;
                break;
            default:
                Console.Error.WriteLine("unknown action: " + action);
                break;
        }
        return null;
    }

    /// <summary>Adds a component to an inactive object, fills its fields, then activates it, as a scene loads.</summary>
    static T Place<T>(string name, Action<T> setup = null) where T : Component
    {
        var go = new GameObject(name);
        // Deactivating first lets setup fill the component's fields before the object becomes
        // active.
        go.SetActive(false);
        var component = go.AddComponent<T>();
        setup?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    static Prefabs Entry(string name, Action<SPoolOption> option = null)
    {
        var entry = new Prefabs();
        // _prefab is non-public, so it is set through reflection. NewPrefab gives an object held
        // as an asset, which Instantiate copies.
        typeof(Prefabs).GetField("_prefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(entry, Engine.NewPrefab(name));
        // The callback edits the entry's own _option in place.
        option?.Invoke(entry._option);
        return entry;
    }

    static void BuildTestPool(TestPool.TestMode mode)
    {
        // There are four entries: a plain one, one with cull flag, interval 1 and keep count 5,
        // one with auto-recycle and interval 1, and one limited to 3 instances with the FIFO flag.
        Place<SPool>("Test1", pool => pool._prefabOptions.AddRange(new[]
        {
            Entry("TestPrefab"),
            Entry("Test2Prefab", o => { o._cullFlag = true; o._cullInterval = 1f; o._cullKeepCount = 5; }),
            Entry("TestAutoRecycle", o => { o._autoRecycleFlag = true; o._recycleInterval = 1f; }),
            Entry("TestFIFO", o => { o._limitInstances = true; o._limitCount = 3; o._limitFIFO = true; }),
        }));
        // The pool object is placed before TestPool, with the chosen mode set while TestPool is
        // still inactive.
        Place<TestPool>("TestPool", t => t._testMode = mode);
    }

    static void BuildDebugOutputTest()
    {
        var overlay = Place<SDebugOutput>("SDebugOutput", o => o._text = o.GetComponent<Text>());
        var console = Place<SDebugConsole>("DebugConsole", c =>
        {
            // The output Text and the InputField sit together on one child named Display, which
            // the console's fields point at.
            var display = new GameObject("Display");
            display.transform.SetParent(c.transform);
            c._output = display.AddComponent<Text>();
            c._input = display.AddComponent<InputField>();
        });
        Place<DebugOutputTest>("DebugOutputTest");
        // These closures read the placed components after every frame, so changes to the overlay
        // or console text are printed as they happen.
        _watched.Add(("overlay", () => overlay._text.text));
        _watched.Add(("console", () => console._output.text));
    }
}
