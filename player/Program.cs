// The player program: does the Unity host's part for this game outside the engine. It fills the
// engine stand-in's scene table, loads SceneStart, runs frames and takes the user's input as lines
// (from standard input, or from a file named on the command line). See README for the commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Player
{
    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        // the content packs shipped in the repo, when no other content address is set (run from the repo root)
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_CONTENT_URL")))
            Environment.SetEnvironmentVariable("GAME_CONTENT_URL", new Uri(Path.GetFullPath("002_AssetBundles/content")).AbsoluteUri + "/");
        // the game's streaming assets (client texts) shipped in the repo
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_CONTENT_DIR")))
            Environment.SetEnvironmentVariable("GAME_CONTENT_DIR", Path.GetFullPath("002_AssetBundles/StreamingAssets"));
        return Run(ReadLines(input));
    }

    static IEnumerable<string> ReadLines(TextReader input)
    {
        string line;
        while ((line = input.ReadLine()) != null) yield return line;
    }

    /// <summary>Starts the game from SceneStart and plays the given input lines; returns the exit code.</summary>
    public static int Run(IEnumerable<string> lines)
    {
        SceneTable.Fill();
        SceneManager.sceneLoaded += (scene, mode) => Print("scene loaded: " + scene.name + " (" + mode + ")");
        Print("start: SceneStart");
        EngineHost.Boot("SceneStart");
        EngineHost.Step();
        foreach (string raw in lines)
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Print("> " + line);
            if (!Execute(line)) return 0;
        }
        Quit();
        return 0;
    }

    public static void Print(string text) => EngineHost.Log(text);

    static void Quit()
    {
        Print("quit");
        EngineHost.Quit();
    }

    /// <summary>Runs one command; false once the user has quit.</summary>
    public static bool Execute(string line)
    {
        string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "wait":
                    EngineHost.Steps(words.Length > 1 ? int.Parse(words[1]) : 1);
                    break;
                case "tap":
                    Tap(words[1], line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(2).ToArray());
                    EngineHost.Step();
                    break;
                case "type":
                    TypeText(words[1], words.Length > 2 ? words[2] : "");
                    EngineHost.Step();
                    break;
                case "key":
                    EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    EngineHost.Steps(2);
                    break;
                case "scene":
                    PrintScene();
                    break;
                case "quit":
                    Quit();
                    return false;
                default:
                    Print("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            Print("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
        }
        return true;
    }

    static (Type type, string member) Split(string target)
    {
        int dot = target.LastIndexOf('.');
        if (dot <= 0) throw new ArgumentException("expected Type.member: " + target);
        Type type = SceneTable.FindType(target.Substring(0, dot)) ?? throw new ArgumentException("no type " + target.Substring(0, dot));
        return (type, target.Substring(dot + 1));
    }

    /// <summary>The live, active component of that type, as a button in the scene would be wired to it.</summary>
    static object Live(Type type)
    {
        foreach (GameObject go in EngineHost.Objects)
        {
            if (!go.activeInHierarchy) continue;
            Component c = go.GetComponent(type);
            if (c != null) return c;
        }
        throw new InvalidOperationException("no active " + type.Name);
    }

    static void Tap(string target, string[] args)
    {
        var (type, name) = Split(target);
        // a button field of the component: pressed as the user would press that button
        if (type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(Live(type)) is UnityEngine.UI.Button button)
        {
            button.onClick.Invoke();
            return;
        }
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(m => m.Name == name && m.GetParameters().Length >= args.Length
                && m.GetParameters().Skip(args.Length).All(p => p.IsOptional))
            .OrderBy(m => m.GetParameters().Length).FirstOrDefault()
            ?? throw new ArgumentException("no public handler " + target + " taking " + args.Length + " argument(s)");
        object[] values = method.GetParameters().Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        method.Invoke(method.IsStatic ? null : Live(type), values);
    }

    static object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text, true);
        return System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    static void TypeText(string target, string text)
    {
        var (type, name) = Split(target);
        const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        FieldInfo field = type.GetField(name, all) ?? throw new ArgumentException("no field " + target);
        object owner = field.IsStatic ? null : Live(type);
        object input = field.GetValue(owner) ?? throw new InvalidOperationException(target + " is not set");
        Type inputType = input.GetType();
        inputType.GetProperty("text").SetValue(input, text);
        foreach (string evt in new[] { "onEndEdit", "onSubmit" })
        {
            object e = inputType.GetField(evt)?.GetValue(input) ?? inputType.GetProperty(evt)?.GetValue(input);
            e?.GetType().GetMethod("Invoke", new[] { typeof(string) })?.Invoke(e, new object[] { text });
        }
    }

    static void PrintScene()
    {
        for (int i = 0; i < SceneManager.sceneCount; i++) Print("scene: " + SceneManager.GetSceneAt(i).name);
        foreach (GameObject go in EngineHost.Objects.Where(o => o.activeInHierarchy && o.transform.parent == null))
            Print("  object: " + go.name + " [" + string.Join(", ", go.GetComponents<Component>().Select(c => c.GetType().Name)) + "]");
    }
}
