// The scene table: scene files are not written, so for each scene that the game loads by name this
// lists the root objects and the components they hold (no layout), and the few serialized values
// the scene would carry. Rows: "Object = ComponentA ComponentB" makes a root object; a row
// "Type.field.sub = value" sets a serialized value on the component just made of that type; a value
// "@Root/child, @Root/other" points an object field (or an array or list of them) at objects of the scene.
// Persistent managers that a later scene's code finds (FindObjectOfType) stand in the first scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class SceneTable
{
    public static readonly Dictionary<string, string[]> Rows = new Dictionary<string, string[]>
    {
        ["SceneStart"] = new[]
        {
            // persistent managers (DontDestroyOnLoad in their Awake), found later by FindObjectOfType
            "AppManager = AppManager",
            "LanguageManager = LanguageManager",
            "AssetsManager = AssetsManager",
            "BackendOperationsManager = BackendOperationsManager",
            "AccountSignInManager = AccountSignInManager",
            "UserpassSignInManager = UserpassSignInManager",
            "PromoCodesManager = PromoCodesManager",
            "AccountForgetManager = AccountForgetManager",
            "ApplicationFocusManager = ApplicationFocusManager",
            "UrlPingManager = UrlPingManager",
            "GeoLocationManager = GeoLocationManager",
            "IPAddressManager = IPAddressManager",
            "FirebaseAnalyticsManager = FirebaseAnalyticsManager",
            "AppsFlyerManagerBridge = AppsFlyerManagerBridge",
            "AudioManager = AudioManager",
            "PurchaseManagerBridge = PurchaseManagerBridge",
            "LiveEventsManager = LiveEventsManager",
            "AdsManagerLP = AdsManagerLP",
            "OfferwallManagerTJ = OfferwallManagerTJ",
            "FacebookManager = FacebookManager",
            "AppleSignInManager = AppleSignInManager",
            "GooglePlayServicesManager = GooglePlayServicesManager",
            "SteamSignInManager = SteamSignInManager",
            "NotificationsManager = NotificationsManager",
            "VideoManager = VideoManager",
            "CommonUserInterface = CommonUserInterface",
            "CommonUserInterface/fader/image = Image",
            "SceneStartManager = SceneStartManager",
        },
        ["SceneRestart"] = new[]
        {
            "SceneRestartManager = SceneRestartManager",
        },
        ["SceneLobby2"] = new[]
        {
            "EventSystem = EventSystem",
            "SceneLobbyManager2 = SceneLobbyManager2",
            "SceneLobbyManager2/scrollView0Controller = ScrollRect",
            "SceneLobbyManager2/scrollView1Controller = ScrollRect",
            "SceneLobbyManager2/scrollView2Controller = ScrollRect",
            "LobbyUserInterface = LobbyUserInterface",
            "LobbyTopMatchSelectorManager = LobbyTopMatchSelectorManager",
        },
    };

    // Each part's scenes stand in their own file (SceneTable.<part>.cs), which adds its rows here.
    static partial void AddContentRows();
    static partial void AddLobbyRows();
    static partial void AddStoryRows();
    static partial void AddAvatarRows();
    static partial void AddShopRows();
    static partial void AddProfileRows();
    static partial void AddUiRows();
    static partial void AddSyncRows();
    static partial void AddSketchesRows();

    /// <summary>Rows of a part's file, after the scene's rows listed above (or a new scene).</summary>
    static void Add(string scene, params string[] rows) =>
        Rows[scene] = Rows.TryGetValue(scene, out string[] had) ? had.Concat(rows).ToArray() : rows;

    static Dictionary<string, string[]> ownRows;

    public static void Fill()
    {
        // each start begins from the table's own rows, so a second start in one process (the tests)
        // does not hold the parts' rows twice
        ownRows ??= new Dictionary<string, string[]>(Rows);
        Rows.Clear();
        foreach (var scene in ownRows) Rows[scene.Key] = scene.Value;
        AddContentRows(); AddLobbyRows(); AddStoryRows(); AddAvatarRows();
        AddShopRows(); AddProfileRows(); AddUiRows(); AddSyncRows();
        AddSketchesRows();
        // story 1's scenes hold what story 0's do
        Rows["SceneStory1"] = Rows["SceneStory0"];
        Rows["SceneAnthology1Avatar"] = Rows["SceneAnthology0Avatar"];
        foreach (var scene in Rows)
        {
            string[] rows = scene.Value;
            EngineHost.Scenes[scene.Key] = () => Build(rows);
        }
    }

    static void Build(string[] rows)
    {
        // As a scene file loads: every object is made with its components and values first, and
        // only then do the roots wake up (Awake, OnEnable) in the order they are listed. The game is all
        // UI, so its objects carry RectTransforms, as under a Canvas.
        var made = new Dictionary<string, Component>();
        var roots = new List<GameObject>();
        foreach (string row in rows)
        {
            string[] sides = row.Split('=', 2);
            string left = sides[0].Trim(), right = sides[1].Trim();
            if (left.Contains('.'))
            {
                SetValue(made, roots, left, right);
                continue;
            }
            GameObject go;
            int slash = left.LastIndexOf('/');
            if (slash > 0)
            {
                // "Root/child/name = Components": that object of the scene (a placeholder the engine
                // made for a serialized field), or a new child under it
                Transform existing = Find(roots, left);
                Transform parent = Find(roots, left.Substring(0, slash));
                if (parent == null) { EngineHost.Log("scene table: no object " + left.Substring(0, slash)); continue; }
                if (existing != null) go = existing.gameObject;
                else
                {
                    go = new GameObject(left.Substring(slash + 1), typeof(RectTransform));
                    go.transform.SetParent(parent, false);
                }
            }
            else
            {
                go = new GameObject(left, typeof(RectTransform));
                go.SetActive(false);
                roots.Add(go);
            }
            foreach (string name in right.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                Type type = FindType(name);
                if (type == null) { EngineHost.Log("scene table: no component " + name); continue; }
                made[name] = go.GetComponent(type) ?? go.AddComponent(type);
            }
        }
        foreach (GameObject root in roots) root.SetActive(true);
    }

    static Transform Find(List<GameObject> roots, string path)
    {
        string[] names = path.Split('/');
        Transform at = roots.Find(r => r.name == names[0])?.transform;
        for (int i = 1; at != null && i < names.Length; i++) at = at.Find(names[i]);
        return at;
    }

    static void SetValue(Dictionary<string, Component> made, List<GameObject> roots, string path, string value)
    {
        string[] names = path.Split('.');
        if (!made.TryGetValue(names[0], out Component component)) return;
        object owner = component;
        const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        for (int i = 1; i < names.Length; i++)
        {
            FieldInfo field = owner.GetType().GetField(names[i], all);
            if (field == null) { EngineHost.Log("scene table: no field " + path); return; }
            if (i == names.Length - 1 && value.StartsWith("@"))
            {
                object blank = field.GetValue(owner), found = Reference(roots, field.FieldType, value);
                field.SetValue(owner, found);
                // the placeholder the engine made for the empty field goes, as the scene file holds none
                GameObject placeholder = blank as GameObject ?? (blank as Component)?.gameObject;
                if (placeholder != null && !ReferenceEquals(blank, found) && placeholder.name == names[i] && placeholder.transform.parent == component.transform)
                    UnityEngine.Object.DestroyImmediate(placeholder);
            }
            else if (i == names.Length - 1)
                field.SetValue(owner, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value)
                    : Convert.ChangeType(value, field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
            else
                owner = field.GetValue(owner) ?? throw new InvalidOperationException(path + ": " + names[i] + " is null");
        }
    }

    /// <summary>The scene's objects at the "@path" list, as the field's type holds them.</summary>
    static object Reference(List<GameObject> roots, Type fieldType, string value)
    {
        Type element = fieldType.IsArray ? fieldType.GetElementType()
            : fieldType.IsGenericType ? fieldType.GetGenericArguments()[0] : fieldType;
        var found = new List<object>();
        foreach (string part in value.Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            Transform at = Find(roots, part.Trim().TrimStart('@'));
            if (at == null) { EngineHost.Log("scene table: no object " + part.Trim()); continue; }
            found.Add(element == typeof(GameObject) ? at.gameObject : at.GetComponent(element));
        }
        if (fieldType.IsArray)
        {
            Array array = Array.CreateInstance(element, found.Count);
            for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
            return array;
        }
        if (fieldType.IsGenericType)
        {
            var list = (System.Collections.IList)Activator.CreateInstance(fieldType);
            foreach (object o in found) list.Add(o);
            return list;
        }
        return found.FirstOrDefault();
    }

    static Dictionary<string, Type> types;

    /// <summary>A type of the game (or of the stand-ins) by its plain name.</summary>
    public static Type FindType(string name)
    {
        if (types == null)
        {
            types = new Dictionary<string, Type>();
            foreach (Assembly assembly in new[] { Assembly.Load("Game"), typeof(MonoBehaviour).Assembly, typeof(SceneTable).Assembly })
                foreach (Type t in assembly.GetTypes())
                    if (!types.ContainsKey(t.Name) && !t.IsNested) types[t.Name] = t;
        }
        types.TryGetValue(name, out Type type);
        return type;
    }
}
