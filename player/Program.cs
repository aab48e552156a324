// The player program: does the Unity host's part for this game outside the engine. It fills the
// engine stand-in's scene table, loads SceneStart, runs frames and takes the user's input as lines
// (from standard input, or from a file named on the command line). See README for the commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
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
        shownPopups.Clear();
        EngineHost.FrameEnded = PrintShownPopups;
        Print("start: SceneStart");
        EngineHost.Boot("SceneStart");
        EngineHost.Step();
        foreach (string raw in lines)
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Print("> " + line);
            if (!Execute(line)) return 0;
            // the game ended itself (Application.Quit): the host closes it
            if (EngineHost.QuitRequested) { Quit(); return 0; }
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
                    PrintScene(words.Length > 1 ? Find(words[1]) : null);
                    break;
                case "show":
                    Show(words[1]);
                    break;
                case "pause":
                    EngineHost.Focus(false);
                    EngineHost.Pause(true);
                    break;
                case "resume":
                    EngineHost.Away(words.Length > 1 ? float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) : 0);
                    EngineHost.Pause(false);
                    EngineHost.Focus(true);
                    EngineHost.Step();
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

    // "Type.member" or "Type#N.member": the member of the Nth live component of that type (1-based)
    static (Type type, int nth, string member) Split(string target)
    {
        int dot = target.LastIndexOf('.');
        if (dot <= 0) throw new ArgumentException("expected Type.member: " + target);
        var (type, nth) = TypeOf(target.Substring(0, dot));
        return (type, nth, target.Substring(dot + 1));
    }

    static (Type type, int nth) TypeOf(string text)
    {
        var (name, nth) = Numbered(text);
        return (SceneTable.FindType(name) ?? throw new ArgumentException("no type " + name), nth);
    }

    // "Name#N": the name and N (1 without a number)
    static (string name, int nth) Numbered(string text)
    {
        int hash = text.LastIndexOf('#');
        return hash < 0 ? (text, 1) : (text.Substring(0, hash), int.Parse(text.Substring(hash + 1)));
    }

    /// <summary>The Nth live, active component of that type in the scenes' order, as a button in the scene would be wired to it.</summary>
    static object Live(Type type, int nth = 1)
    {
        Component c = EngineHost.Objects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent(type)).Where(x => x != null).Skip(nth - 1).FirstOrDefault();
        return c ?? throw new InvalidOperationException("no active " + type.Name + (nth > 1 ? " #" + nth : ""));
    }

    /// <summary>The active object at "/Root/child/...", where a "Name#N" step takes the Nth active object of that name;
    /// with hidden, hidden objects count too.</summary>
    static GameObject Find(string path, bool hidden = false)
    {
        IEnumerable<GameObject> level = EngineHost.Objects.Where(o => o.transform.parent == null);
        GameObject found = null;
        foreach (string step in path.Trim('/').Split('/'))
        {
            var (name, nth) = Numbered(step);
            found = level.Where(o => (hidden || o.activeInHierarchy) && o.name == name).Skip(nth - 1).FirstOrDefault()
                ?? throw new InvalidOperationException("no " + (hidden ? "" : "active ") + "object " + path + " (at " + step + ")");
            level = Enumerable.Range(0, found.transform.childCount).Select(i => found.transform.GetChild(i).gameObject);
        }
        return found;
    }

    /// <summary>A click on that object, as the event system sends it: to its click handlers, else to its nearest parent's.</summary>
    static void Press(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            var handlers = t.GetComponents<Component>().OfType<IPointerClickHandler>().ToList();
            if (handlers.Count == 0) continue;
            foreach (var h in handlers) h.OnPointerClick(new PointerEventData(EventSystem.current));
            return;
        }
        throw new InvalidOperationException("nothing to press on " + go.name);
    }

    static void Tap(string target, string[] args)
    {
        if (target.StartsWith("/"))
        {
            Press(Find(target));
            return;
        }
        var (type, nth, name) = Split(target);
        // a button field of the component: pressed as the user would press that button, when it is shown
        if (type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(Live(type, nth)) is UnityEngine.UI.Button button)
        {
            if (!button.gameObject.activeInHierarchy) throw new InvalidOperationException("no active object " + target);
            button.onClick.Invoke();
            return;
        }
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(m => m.Name == name && m.GetParameters().Length >= args.Length
                && m.GetParameters().Skip(args.Length).All(p => p.IsOptional))
            .OrderBy(m => m.GetParameters().Length).FirstOrDefault()
            ?? throw new ArgumentException("no public handler " + target + " taking " + args.Length + " argument(s)");
        object[] values = method.GetParameters().Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        method.Invoke(method.IsStatic ? null : Live(type, nth), values);
    }

    static object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text, true);
        return System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    static void TypeText(string target, string text)
    {
        var (type, nth, name) = Split(target);
        FieldInfo field = type.GetField(name, all) ?? throw new ArgumentException("no field " + target);
        object owner = field.IsStatic ? null : Live(type, nth);
        object input = field.GetValue(owner) ?? throw new InvalidOperationException(target + " is not set");
        Type inputType = input.GetType();
        inputType.GetProperty("text").SetValue(input, text);
        foreach (string evt in new[] { "onEndEdit", "onSubmit" })
        {
            object e = inputType.GetField(evt)?.GetValue(input) ?? inputType.GetProperty(evt)?.GetValue(input);
            e?.GetType().GetMethod("Invoke", new[] { typeof(string) })?.Invoke(e, new object[] { text });
        }
    }

    // the loaded scenes and their active root objects, or the active children of one object
    static void PrintScene(GameObject parent)
    {
        if (parent == null)
            for (int i = 0; i < SceneManager.sceneCount; i++) Print("scene: " + SceneManager.GetSceneAt(i).name);
        foreach (GameObject go in EngineHost.Objects.Where(o => o.activeInHierarchy && o.transform.parent == parent?.transform))
            Print("  object: " + go.name + " [" + string.Join(", ", go.GetComponents<Component>().Select(c => c.GetType().Name)) + "]");
    }

    /// <summary>Prints what a user sees of an object path, a component ("Type", "Type#N") or its field or property.</summary>
    static void Show(string target)
    {
        object value;
        if (target.StartsWith("/")) value = Find(target, true);
        else if (!target.Contains('.')) { var (t, n) = TypeOf(target); value = Live(t, n); }
        else
        {
            var (type, nth, name) = Split(target);
            MemberInfo member = (MemberInfo)type.GetField(name, all) ?? type.GetProperty(name, all) ?? throw new ArgumentException("no field " + target);
            bool isStatic = member is FieldInfo f ? f.IsStatic : ((PropertyInfo)member).GetMethod.IsStatic;
            object owner = isStatic ? null : Live(type, nth);
            value = member is FieldInfo fi ? fi.GetValue(owner) : ((PropertyInfo)member).GetValue(owner);
        }
        if (value is System.Collections.IEnumerable items && !(value is string))
        {
            int i = 0;
            foreach (object item in items) Print("show " + target + "[" + i++ + "]: " + Seen(item));
            if (i == 0) Print("show " + target + ": (empty)");
        }
        else Print("show " + target + ": " + Seen(value));
    }

    static string Seen(object value)
    {
        if (value is Component c && c != null && TextOf(c) is string text) return (c.gameObject.activeInHierarchy ? "" : "(hidden) ") + "\"" + text + "\"";
        GameObject go = value is Component comp && comp != null ? comp.gameObject : value as GameObject;
        if (value is UnityEngine.Object o && o == null) return "none";
        if (go == null) return value?.ToString() ?? "none";
        if (!go.activeInHierarchy) return "hidden";
        var texts = go.GetComponentsInChildren<Component>().Where(x => x.gameObject.activeInHierarchy).Select(TextOf).Where(x => !string.IsNullOrEmpty(x));
        return "shown" + string.Concat(texts.Select(x => " | " + x));
    }

    /// <summary>The text a text or input component shows; null for other components.</summary>
    static string TextOf(Component c) =>
        c is TMPro.TMP_Text || c is TMPro.TMP_InputField || c is UnityEngine.UI.Text
            ? (string)c.GetType().GetProperty("text").GetValue(c) : null;

    // a generic popup's title and body, printed when it is shown and when a shown popup's text changes
    static readonly Dictionary<GenericPopupManager, string> shownPopups = new Dictionary<GenericPopupManager, string>();

    static void PrintShownPopups()
    {
        foreach (var popup in EngineHost.Objects.SelectMany(o => o.GetComponents<GenericPopupManager>()))
        {
            string seen = popup.textTitle?.text + " | " + popup.textBody?.text;
            if (!popup.gameObject.activeInHierarchy) shownPopups.Remove(popup);
            else if (!shownPopups.TryGetValue(popup, out string before) || before != seen) Print("popup: " + (shownPopups[popup] = seen));
        }
    }
}
