// Stands in for the Unity engine: the runtime core (object registry, component creation with blank placeholders,
// lifecycle calls by reflection, Instantiate cloning, destruction, coroutines, Invoke timers, scene loading).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<(float time, Object obj)> timedDestroy = new List<(float, Object)>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> asyncOps = new List<AsyncOperation>();
        internal static readonly Assembly stubAssembly = typeof(Engine).Assembly;
        internal static int PlaceholderDepth = 3;
        static readonly Dictionary<Type, bool> engineSide = new Dictionary<Type, bool>();
        // types of the stand-ins themselves (their fields are all copied on Instantiate and never get placeholders)
        internal static bool IsEngineType(Type t)
        {
            if (engineSide.TryGetValue(t, out var r)) return r;
            var ns = t.Namespace ?? "";
            r = t.Assembly == stubAssembly && (stubAssembly.GetName().Name == "Stubs" || ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro") || ns.StartsWith("DG."));
            return engineSide[t] = r;
        }

        internal class InvokeEntry { public MonoBehaviour target; public string method; public float due; public float rate; }

        // ---------- scenes ----------
        internal class SceneInfo { public int handle; public string name; public int buildIndex; public bool loaded; }
        internal static readonly Dictionary<int, SceneInfo> scenes = new Dictionary<int, SceneInfo>();
        internal static int nextSceneHandle = 1;
        internal static Scene activeScene, loadingScene, dontDestroyScene;
        internal static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pendingLoads = new List<(string, LoadSceneMode, AsyncOperation)>();
        internal static Scene CurrentScene => loadingScene.IsValid() ? loadingScene : activeScene;
        internal static Scene DontDestroyScene { get { if (!dontDestroyScene.IsValid()) dontDestroyScene = NewScene("DontDestroyOnLoad", -1); return dontDestroyScene; } }

        internal static Scene NewScene(string name, int buildIndex)
        {
            var info = new SceneInfo { handle = nextSceneHandle++, name = name, buildIndex = buildIndex, loaded = true };
            scenes[info.handle] = info;
            return new Scene(info.handle);
        }

        internal static List<GameObject> RootsOf(Scene s) => objects.Where(g => g.tr.parentTr == null && g.sceneRef.handle == s.handle).ToList();

        internal static void LoadSceneNow(string name, LoadSceneMode mode)
        {
            if (!EngineHost.Scenes.TryGetValue(name, out var build))
            {
                var byPath = EngineHost.Scenes.Keys.FirstOrDefault(k => name.EndsWith("/" + k) || name.EndsWith("/" + k + ".unity"));
                if (byPath == null) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
                name = byPath; build = EngineHost.Scenes[name];
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var info in scenes.Values.Where(i => i.loaded && i.handle != dontDestroyScene.handle).ToList())
                {
                    foreach (var g in RootsOf(new Scene(info.handle))) DestroyNow(g);
                    info.loaded = false;
                    SceneManager.RaiseUnloaded(new Scene(info.handle));
                }
                activeScene = default;
            }
            int index = EngineHost.Scenes.Keys.ToList().IndexOf(name);
            var scene = NewScene(name, index);
            var previousLoading = loadingScene;
            loadingScene = scene;
            try { build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { loadingScene = previousLoading; }
            var old = activeScene;
            if (mode == LoadSceneMode.Single || !activeScene.IsValid()) { activeScene = scene; Time.levelLoadTime = Time.time; SceneManager.RaiseActiveChanged(old, scene); }
            SceneManager.RaiseLoaded(scene, mode);
        }

        internal static void ProcessSceneLoads()
        {
            for (int i = 0; i < pendingLoads.Count; i++)
            {
                var p = pendingLoads[i];
                if (p.op != null && !p.op.allowSceneActivation) { p.op.progressValue = 0.9f; continue; }
                pendingLoads.RemoveAt(i--);
                LoadSceneNow(p.name, p.mode);
                p.op?.Finish();
            }
        }

        // ---------- reflection helpers ----------
        static readonly Dictionary<(Type, string), (MethodInfo m, int n)> methodCache = new Dictionary<(Type, string), (MethodInfo, int)>();
        internal static MethodInfo FindMethod(Type t, string name) => Lookup(t, name).m;
        static (MethodInfo m, int n) Lookup(Type t, string name)
        {
            if (methodCache.TryGetValue((t, name), out var r)) return r;
            MethodInfo m = null;
            for (var x = t; x != null && x != typeof(object) && m == null; x = x.BaseType)
            {
                var ms = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(mi => mi.Name == name && !mi.IsGenericMethodDefinition).ToList();
                m = ms.FirstOrDefault(mi => mi.GetParameters().Length == 0) ?? ms.FirstOrDefault(mi => mi.GetParameters().Length == 1);
            }
            return methodCache[(t, name)] = (m, m?.GetParameters().Length ?? 0);
        }

        // strict: a message (Awake, Update, OnApplicationPause(bool)...) is only sent to a method of the matching shape
        internal static object CallByName(object target, string name, object arg, bool strict = false)
        {
            var (m, n) = Lookup(target.GetType(), name);
            if (m == null || strict && n != (arg == null ? 0 : 1)) return null;
            try
            {
                object result = m.Invoke(target, n == 0 ? null : new[] { arg ?? (m.GetParameters()[0].ParameterType.IsValueType ? Activator.CreateInstance(m.GetParameters()[0].ParameterType) : null) });
                if (result is IEnumerator e && target is MonoBehaviour mb && m.ReturnType == typeof(IEnumerator)) StartCoroutine(mb, e, name);
                return result;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        static void Call(Component c, string name) { if (c is MonoBehaviour && !c.destroyed) CallByName(c, name, null, true); }

        // ---------- lifecycle ----------
        static IEnumerable<GameObject> Subtree(GameObject g)
        {
            yield return g;
            foreach (var child in g.tr.children.ToList()) foreach (var x in Subtree(child.go)) yield return x;
        }

        internal static void Activate(GameObject root)
        {
            foreach (var g in Subtree(root).ToList())
            {
                if (!g.activeInHierarchy) continue;
                foreach (var c in g.components.ToList()) AwakeAndEnable(c);
            }
        }

        static void AwakeAndEnable(Component c)
        {
            if (!(c is MonoBehaviour b) || c.destroyed || !c.go.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.isEnabled && !b.enabledCalled && !b.destroyed && b.go.activeInHierarchy) { b.enabledCalled = true; Call(b, "OnEnable"); }
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (var g in Subtree(root).ToList())
                foreach (var c in g.components.ToList())
                    if (c is MonoBehaviour b)
                    {
                        if (b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
                        StopCoroutines(b, x => true);
                    }
        }

        internal static void EnableBehaviour(Behaviour b) => AwakeAndEnable(b);
        internal static void DisableBehaviour(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
        }

        internal static void ParentChanged(Transform t)
        {
            foreach (var g in Subtree(t.go))
                foreach (var c in g.components.ToList()) if (c is MonoBehaviour) CallByName(c, "OnTransformParentChanged", null, true);
        }

        // ---------- components and placeholders ----------
        static readonly Stack<Type> building = new Stack<Type>();

        internal static Component AddComponent(GameObject go, Type type, int depth)
        {
            if (type == null || type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return null;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.tr is RectTransform))
                {
                    var old = go.tr; var rt = new RectTransform { go = go, parentTr = old.parentTr, localPos = old.localPos, localRot = old.localRot, localScl = old.localScl };
                    rt.children.AddRange(old.children);
                    foreach (var ch in old.children) ch.parentTr = rt;
                    if (old.parentTr != null) old.parentTr.children[old.parentTr.children.IndexOf(old)] = rt;
                    go.components[go.components.IndexOf(old)] = rt; go.tr = rt; old.destroyed = true;
                }
                return go.tr;
            }
            var ns = type.Namespace ?? "";
            if ((ns.StartsWith("UnityEngine.UI") || ns == "TMPro" || type == typeof(Canvas)) && !(go.tr is RectTransform)) AddComponent(go, typeof(RectTransform), depth);
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (rt != null && go.GetComponent(rt) == null && !rt.IsAbstract) AddComponent(go, rt, depth);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            building.Push(type);
            try { FillSerialized(c, go, depth); }
            finally { building.Pop(); }
            if (go.activeInHierarchy) AwakeAndEnable(c);
            return c;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (IsEngineType(f.DeclaringType)) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true);
        }

        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (var x = t; x != null && x != typeof(object); x = x.BaseType)
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        static bool IsGameSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && t.IsSerializable && !typeof(Object).IsAssignableFrom(t)
            && !typeof(Delegate).IsAssignableFrom(t) && !t.Assembly.GetName().Name.StartsWith("System")
            && t != typeof(string) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        static string FieldLabel(FieldInfo f)
        {
            var n = f.Name;
            if (n.StartsWith("<")) n = n.Substring(1, n.IndexOf('>') - 1);
            return n;
        }

        // Unity never leaves serialized strings, lists, arrays or serializable classes null; engine object
        // references left empty get a blank placeholder (see the brief in README).
        internal static void FillSerialized(object obj, GameObject owner, int depth)
        {
            var t = obj.GetType();
            if (IsEngineType(t)) return;
            foreach (var f in SerializedFields(t))
            {
                if (IsEngineType(f.DeclaringType)) continue;
                object v;
                try { v = f.GetValue(obj); } catch { continue; }
                if (v != null && !(v is Object uo && uo == null && !uo.destroyed)) continue;
                var ft = f.FieldType;
                object nv = null;
                try { nv = MakeBlank(ft, FieldLabel(f), owner, depth); }
                catch (Exception) { nv = null; }
                if (nv != null) f.SetValue(obj, nv);
            }
        }

        static object MakeBlank(Type ft, string label, GameObject owner, int depth)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (typeof(Object).IsAssignableFrom(ft))
            {
                if (depth >= PlaceholderDepth || ft.IsAbstract && ft != typeof(Object)) return null;
                if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                {
                    if (owner == null || building.Contains(ft)) return null;
                    if (typeof(MonoBehaviour).IsAssignableFrom(ft) && !IsEngineType(ft))
                    {
                        // a game behaviour that already lives once on a root of the scenes (a manager, which scenes share)
                        // is wired instead of copied; a placeholder made for another field is not shared
                        var live = behaviours.Where(b => !b.destroyed && !b.go.asset && b.go.tr.parentTr == null && ft.IsInstanceOfType(b)).Take(2).ToList();
                        if (live.Count == 1) return live[0];
                    }
                    if (ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) return null;
                    bool prefab = label.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 && !owner.asset;
                    bool rect = owner.tr is RectTransform || ft == typeof(RectTransform) || (ft.Namespace ?? "").StartsWith("UnityEngine.UI") || ft.Namespace == "TMPro";
                    var g = new GameObject(label, rect, prefab || owner.asset);
                    if (!prefab) { g.tr.parentTr = owner.tr; owner.tr.children.Add(g.tr); g.sceneRef = owner.sceneRef; }
                    if (ft == typeof(GameObject)) return g;
                    return AddComponent(g, ft, depth + 1);
                }
                if (typeof(ScriptableObject).IsAssignableFrom(ft))
                {
                    if (building.Contains(ft)) return null;
                    building.Push(ft);
                    try { var so = ScriptableObject.CreateInstance(ft); so.name = label; return so; }
                    finally { building.Pop(); }
                }
                var blank = (Object)Activator.CreateInstance(ft == typeof(Object) ? typeof(TextAsset) : ft == typeof(Texture) ? typeof(Texture2D) : ft, true);
                blank.name = label;
                return blank;
            }
            if (IsGameSerializableClass(ft) && depth < 8 && !building.Contains(ft))
            {
                var o = Activator.CreateInstance(ft, true);
                building.Push(ft);
                try { FillSerialized(o, owner, depth + 1); }
                finally { building.Pop(); }
                return o;
            }
            return null;
        }

        // ---------- finding ----------
        internal static IEnumerable<Component> InChildren(Transform t, Type type, bool includeInactive)
        {
            if (!includeInactive && !t.go.activeInHierarchy && !t.go.asset) yield break;
            foreach (var c in t.go.components.ToList()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (var ch in t.children.ToList()) foreach (var c in InChildren(ch, type, includeInactive)) yield return c;
        }

        internal static IEnumerable<Component> InParent(Transform t, Type type, bool includeInactive)
        {
            for (var x = t; x != null; x = x.parentTr)
            {
                if (!includeInactive && !x.go.activeInHierarchy && !x.go.asset) continue;
                foreach (var c in x.go.components) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject)) return objects.Where(g => includeInactive || g.activeInHierarchy).ToList();
            var list = new List<Object>();
            foreach (var g in objects.ToList())
                if (includeInactive || g.activeInHierarchy)
                    foreach (var c in g.components)
                        if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.isEnabled)) list.Add(c);
            if (typeof(ScriptableObject).IsAssignableFrom(type)) list.AddRange(Resources.loaded.Where(o => type.IsInstanceOfType(o) && !o.destroyed));
            return list;
        }

        // ---------- cloning ----------
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                Object copy;
                if (original is Material mat) copy = new Material(mat);
                else if (original is ScriptableObject)
                {
                    copy = (Object)Activator.CreateInstance(original.GetType(), true);
                    CopyFields(original, copy, new Dictionary<Object, Object>());
                }
                else copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(srcRoot, map);
            foreach (var kv in map.ToList())
                if (kv.Key is Component sc) CopyFields(sc, kv.Value, map);
            root.name = srcRoot.name + "(Clone)";
            root.sceneRef = CurrentScene;
            var rt = root.tr;
            if (parent != null)
            {
                rt.parentTr = parent; parent.children.Add(rt); root.sceneRef = parent.go.sceneRef;
                if (worldStays && pos == null) { rt.position = srcRoot.tr.position; rt.rotation = srcRoot.tr.rotation; }
            }
            if (pos != null) rt.position = pos.Value;
            if (rot != null) rt.rotation = rot.Value;
            foreach (var g in map.Values.OfType<GameObject>()) objects.Add(g);
            foreach (var c in map.Values.OfType<MonoBehaviour>()) behaviours.Add(c);
            if (root.activeInHierarchy) Activate(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, src.tr is RectTransform, true) { asset = false, active = src.active, tag = src.tag, layer = src.layer };
            map[src] = g;
            map[src.tr] = g.tr;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = g; g.components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in src.tr.children)
            {
                var cg = CloneTree(ch.go, map);
                cg.tr.parentTr = g.tr; g.tr.children.Add(cg.tr);
            }
            return g;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var x = src.GetType(); x != null && x != typeof(object) && x != typeof(Component); x = x.BaseType)
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    var v = CloneValue(f.GetValue(src), map, 0, out bool ok);
                    if (ok) f.SetValue(dst, v);
                }
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth, out bool ok)
        {
            ok = true;
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (t.IsValueType) return v;
            if (depth > 10) { ok = false; return null; }
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CloneValue(arr.GetValue(i), map, depth + 1, out _), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CloneValue(e, map, depth + 1, out _));
                return nl;
            }
            if (IsGameSerializableClass(t))
            {
                var n = Activator.CreateInstance(t, true);
                for (var x = t; x != null && x != typeof(object); x = x.BaseType)
                    foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!IsSerialized(f)) continue;
                        var fv = CloneValue(f.GetValue(v), map, depth + 1, out bool fok);
                        if (fok) f.SetValue(n, fv);
                    }
                return n;
            }
            ok = false;
            return null;
        }

        // ---------- destruction ----------
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy) Deactivate(g);
                var all = Subtree(g).ToList();
                foreach (var x in all)
                    foreach (var c in x.components.ToList())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                g.tr.parentTr?.children.Remove(g.tr);
                foreach (var x in all)
                {
                    foreach (var c in x.components) { c.destroyed = true; if (c is MonoBehaviour mb) Forget(mb); }
                    x.destroyed = true;
                    objects.Remove(x);
                }
                return;
            }
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                    Forget(mb);
                }
                comp.go?.components.Remove(comp);
                comp.destroyed = true;
                return;
            }
            if (obj is ScriptableObject) CallByName(obj, "OnDestroy", null, true);
            obj.destroyed = true;
        }

        static void Forget(MonoBehaviour mb)
        {
            behaviours.Remove(mb);
            invokes.RemoveAll(i => i.target == mb);
            StopCoroutines(mb, x => true);
        }

        internal static void ProcessDestroys()
        {
            var now = Time.time;
            for (int i = 0; i < timedDestroy.Count; i++)
                if (timedDestroy[i].time <= now) { pendingDestroy.Add(timedDestroy[i].obj); timedDestroy.RemoveAt(i--); }
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToList(); pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Run(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines) if (c.owner == (object)owner && !c.done && which(c)) c.done = true;
        }

        static void Run(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; break; }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; break; }
                if (co.done) break;
                if (!moved) { co.stack.Pop(); continue; }
                var y = top.Current;
                co.wait = y; co.yieldFrame = Time.frameCount; co.yieldTime = Time.time; co.yieldRealtime = Time.unscaledTime;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); co.wait = null; continue; }
                break;
            }
            if (co.done) coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var w = co.wait;
            if (w is WaitForEndOfFrame) return endOfFrame || co.yieldFrame < Time.frameCount;
            if (endOfFrame) return false;
            switch (w)
            {
                case WaitForSeconds s: return Time.time >= co.yieldTime + s.seconds && co.yieldFrame < Time.frameCount;
                case WaitForSecondsRealtime r: return Time.unscaledTime >= co.yieldRealtime + r.waitTime && co.yieldFrame < Time.frameCount;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return co.yieldFrame < Time.frameCount;
            }
        }

        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) { coroutines.Remove(co); continue; }
                if (co.owner == null || co.owner.destroyed) { co.done = true; coroutines.Remove(co); continue; }
                if (Ready(co, endOfFrame)) { co.wait = null; Run(co); }
            }
        }

        internal static void RunInvokes()
        {
            foreach (var i in invokes.ToList())
            {
                if (i.due > Time.time || !invokes.Contains(i)) continue;
                if (i.target == null || i.target.destroyed) { invokes.Remove(i); continue; }
                if (i.rate < 0) invokes.Remove(i); else i.due += Math.Max(i.rate, 0.0001f);
                CallByName(i.target, i.method, null, true);
            }
        }

        internal static void PollAsync()
        {
            foreach (var op in asyncOps.ToList()) if (op.isDone) { asyncOps.Remove(op); op.Finish(); }
        }
    }
}
