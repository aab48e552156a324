// Stands in for the Unity engine: AssetBundle, AssetBundleManifest, Caching, Hash128.
// Bundle file format of this stand-in (NOT Unity's): a UTF-8 JSON document
//   { "bundle": "name",
//     "assets": [ { "name": "a", "type": "TextAsset", "text": "..." },              // or "base64": "..." for bytes
//                 { "name": "b", "type": "Sprite" | "Texture2D", "base64": "<png>" },
//                 { "name": "m", "type": "AudioClip", "length": 30.5 },                 // a blank clip of that many seconds
//                 { "name": "c", "type": "<ScriptableObject class>", "json": { fields... } } ],
//     "manifest": { "<bundle>": { "hash": "<32 hex>", "deps": ["<bundle>", ...] } } }   // optional
// A manifest hash is the MD5 of the bundle's file (a download asked for with a hash is checked against it);
// a bundle named "<name>.<variant>" is a variant of <name>.
// In a ScriptableObject's "json", a field of an engine object type (or a list/array of them), also inside nested
// serializable objects and lists, may hold the name(s) of other assets of the same bundle. Any other type name
// gives a blank asset of that type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        static readonly List<AssetBundle> loadedBundles = new List<AssetBundle>();
        readonly List<(string name, Object asset)> assets = new List<(string, Object)>();
        AssetBundleManifest manifest;
        public bool isStreamedSceneAssetBundle => false;

        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);
        public static AssetBundle LoadFromFile(string path, uint crc) => LoadFromFile(path, crc, 0);
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            byte[] bytes;
            try { bytes = File.ReadAllBytes(path); }
            catch (Exception e) { Debug.LogError("Unable to open archive file: " + path + " (" + e.Message + ")"); return null; }
            if (offset > 0) bytes = bytes.Skip((int)offset).ToArray();
            var b = FromBytes(bytes, out var err);
            if (b == null) Debug.LogError(err);
            return b;
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => LoadFromFileAsync(path, 0, 0);
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) => LoadFromFileAsync(path, crc, 0);
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset) => AssetBundleCreateRequest.Done(LoadFromFile(path, crc, offset));
        public static AssetBundle LoadFromMemory(byte[] binary) => LoadFromMemory(binary, 0);
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc) { var b = FromBytes(binary, out var err); if (b == null) Debug.LogError(err); return b; }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => AssetBundleCreateRequest.Done(LoadFromMemory(binary));
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc) => AssetBundleCreateRequest.Done(LoadFromMemory(binary));
        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => loadedBundles.ToArray();
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (var b in loadedBundles.ToList()) b.Unload(unloadAllObjects); }

        internal static AssetBundle FromBytes(byte[] bytes, out string error)
        {
            error = null;
            try
            {
                using var doc = JsonDocument.Parse(bytes);
                var root = doc.RootElement;
                var name = root.TryGetProperty("bundle", out var n) ? n.GetString() : "";
                if (loadedBundles.Any(x => x.name == name))
                {
                    error = "The AssetBundle '" + name + "' can't be loaded because another AssetBundle with the same files is already loaded.";
                    return null;
                }
                var bundle = new AssetBundle { name = name };
                var pending = new List<(ScriptableObject so, JsonElement json)>();
                if (root.TryGetProperty("assets", out var list))
                    foreach (var a in list.EnumerateArray())
                    {
                        var an = a.GetProperty("name").GetString();
                        var tn = a.TryGetProperty("type", out var tp) ? tp.GetString() : "TextAsset";
                        byte[] data = a.TryGetProperty("base64", out var b64) ? Convert.FromBase64String(b64.GetString())
                            : a.TryGetProperty("text", out var tx) ? Encoding.UTF8.GetBytes(tx.GetString()) : new byte[0];
                        var type = FindType(tn);
                        Object obj;
                        if (type == null) { Debug.LogWarning("AssetBundle " + name + ": unknown asset type " + tn); continue; }
                        if (typeof(ScriptableObject).IsAssignableFrom(type))
                        {
                            var so = ScriptableObject.CreateInstance(type);
                            if (a.TryGetProperty("json", out var js)) { JsonUtility.FromJsonOverwrite(js.GetRawText(), so); pending.Add((so, js.Clone())); }
                            else if (data.Length > 0) JsonUtility.FromJsonOverwrite(Encoding.UTF8.GetString(data), so);
                            obj = so;
                        }
                        else if (type == typeof(AudioClip) && a.TryGetProperty("length", out var len)) obj = AudioClip.Create(an, (int)(len.GetSingle() * 44100), 2, 44100, false);
                        else obj = AssetFiles.FromBytes(data, an, type);
                        if (obj == null) continue;
                        obj.name = an;
                        bundle.assets.Add((an, obj));
                    }
                foreach (var (so, js) in pending) bundle.LinkReferences(so, js);
                if (root.TryGetProperty("manifest", out var mf))
                {
                    var m = new AssetBundleManifest { name = "AssetBundleManifest" };
                    foreach (var p in mf.EnumerateObject())
                    {
                        m.hashes[p.Name] = p.Value.TryGetProperty("hash", out var h) ? Hash128.Parse(h.GetString()) : default;
                        m.deps[p.Name] = p.Value.TryGetProperty("deps", out var d) ? d.EnumerateArray().Select(x => x.GetString()).ToArray() : new string[0];
                    }
                    bundle.assets.Add(("AssetBundleManifest", m));
                    bundle.manifest = m;
                }
                loadedBundles.Add(bundle);
                return bundle;
            }
            catch (Exception e)
            {
                error = "Failed to decompress data for the AssetBundle (" + e.Message + ")";
                return null;
            }
        }

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out var t)) return t;
            t = typeof(Object).Assembly.GetType("UnityEngine." + name);
            if (t == null)
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    t = asm.GetType(name) ?? asm.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
                    if (t != null) break;
                }
            if (t != null && !typeof(Object).IsAssignableFrom(t)) t = null;
            return typeCache[name] = t;
        }

        void LinkReferences(object target, JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Object) return;
            for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!json.TryGetProperty(f.Name, out var v)) continue;
                    var ft = f.FieldType;
                    if (typeof(Object).IsAssignableFrom(ft) && v.ValueKind == JsonValueKind.String) f.SetValue(target, Find(v.GetString(), ft));
                    else if (v.ValueKind == JsonValueKind.Object && !typeof(Object).IsAssignableFrom(ft) && f.GetValue(target) is object inner) LinkReferences(inner, v);
                    else if (v.ValueKind == JsonValueKind.Array)
                    {
                        var et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                        if (et == null) continue;
                        if (!typeof(Object).IsAssignableFrom(et))
                        {
                            if (f.GetValue(target) is System.Collections.IList nested)
                                for (int i = 0; i < nested.Count && i < v.GetArrayLength(); i++)
                                {
                                    // a struct element is linked in its boxed copy, which then goes back into the list
                                    object item = nested[i];
                                    if (item == null) continue;
                                    LinkReferences(item, v[i]);
                                    if (item.GetType().IsValueType) nested[i] = item;
                                }
                            continue;
                        }
                        var items = v.EnumerateArray().Select(x => x.ValueKind == JsonValueKind.String ? Find(x.GetString(), et) : null).ToList();
                        if (ft.IsArray) { var arr = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i); f.SetValue(target, arr); }
                        else { var l = (System.Collections.IList)Activator.CreateInstance(ft); foreach (var x in items) l.Add(x); f.SetValue(target, l); }
                    }
                }
        }

        Object Find(string assetName, Type type)
        {
            if (assetName == null) return null;
            var shortName = Path.GetFileNameWithoutExtension(assetName);
            foreach (var (n, a) in assets)
                if ((string.Equals(n, assetName, StringComparison.OrdinalIgnoreCase) || string.Equals(n, shortName, StringComparison.OrdinalIgnoreCase)) && type.IsInstanceOfType(a) && !a.destroyed) return a;
            return null;
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type)
        {
            if (destroyed) return null;
            if (type == typeof(AssetBundleManifest) || name == "AssetBundleManifest") return manifest;
            return Find(name, type);
        }
        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => LoadAssetAsync(name, typeof(T));
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => AssetBundleRequest.Done(LoadAsset(name, type), null);
        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).Cast<T>().ToArray();
        public Object[] LoadAllAssets(Type type) => assets.Where(a => type.IsInstanceOfType(a.asset)).Select(a => a.asset).ToArray();
        public AssetBundleRequest LoadAllAssetsAsync() => AssetBundleRequest.Done(null, LoadAllAssets());
        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object => AssetBundleRequest.Done(null, LoadAllAssets(typeof(T)));
        public AssetBundleRequest LoadAllAssetsAsync(Type type) => AssetBundleRequest.Done(null, LoadAllAssets(type));
        public Object[] LoadAssetWithSubAssets(string name, Type type) { var a = LoadAsset(name, type); return a == null ? new Object[0] : new[] { a }; }
        public bool Contains(string name) => assets.Any(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));
        public string[] GetAllAssetNames() => assets.Select(a => a.name).ToArray();
        public string[] GetAllScenePaths() => new string[0];
        public void Unload(bool unloadAllLoadedObjects)
        {
            loadedBundles.Remove(this);
            if (unloadAllLoadedObjects) foreach (var a in assets) a.asset.destroyed = true;
            destroyed = true;
        }
        public AsyncOperation UnloadAsync(bool unloadAllLoadedObjects) { Unload(unloadAllLoadedObjects); var op = new AsyncOperation(); op.Finish(); return op; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; private set; }
        internal static AssetBundleCreateRequest Done(AssetBundle b) { var r = new AssetBundleCreateRequest { assetBundle = b }; r.Finish(); return r; }
    }

    public class AssetBundleRequest : ResourceRequest
    {
        public Object[] allAssets { get; private set; }
        internal static AssetBundleRequest Done(Object asset, Object[] all) { var r = new AssetBundleRequest { asset = asset, allAssets = all ?? (asset == null ? new Object[0] : new[] { asset }) }; r.Finish(); return r; }
    }

    public class AssetBundleManifest : Object
    {
        internal readonly Dictionary<string, Hash128> hashes = new Dictionary<string, Hash128>();
        internal readonly Dictionary<string, string[]> deps = new Dictionary<string, string[]>();
        public string[] GetAllAssetBundles() => hashes.Keys.ToArray();
        public string[] GetAllAssetBundlesWithVariant() => hashes.Keys.Where(k => k.Contains('.')).ToArray();
        public Hash128 GetAssetBundleHash(string assetBundleName) => hashes.TryGetValue(assetBundleName, out var h) ? h : default;
        public string[] GetDirectDependencies(string assetBundleName) => deps.TryGetValue(assetBundleName, out var d) ? d : new string[0];
        public string[] GetAllDependencies(string assetBundleName)
        {
            var seen = new List<string>(); var todo = new Stack<string>(GetDirectDependencies(assetBundleName));
            while (todo.Count > 0) { var d = todo.Pop(); if (seen.Contains(d)) continue; seen.Add(d); foreach (var x in GetDirectDependencies(d)) todo.Push(x); }
            return seen.ToArray();
        }
    }

    [Serializable]
    public struct Hash128 : IEquatable<Hash128>, IComparable<Hash128>
    {
        ulong u0, u1;
        public Hash128(ulong u64_0, ulong u64_1) { u0 = u64_0; u1 = u64_1; }
        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { u0 = (ulong)u32_1 << 32 | u32_0; u1 = (ulong)u32_3 << 32 | u32_2; }
        public bool isValid => u0 != 0 || u1 != 0;
        public static Hash128 Parse(string hashString)
        {
            var s = (hashString ?? "").Trim().ToLowerInvariant().PadRight(32, '0');
            if (s.Length > 32) s = s.Substring(0, 32);
            ulong a = 0, b = 0;
            for (int i = 0; i < 16; i++) { a |= (ulong)Hex(s[i]) << (i % 2 == 0 ? 4 : 0) << (i / 2 * 8); }
            for (int i = 16; i < 32; i++) { b |= (ulong)Hex(s[i]) << (i % 2 == 0 ? 4 : 0) << ((i - 16) / 2 * 8); }
            return new Hash128(a, b);
        }
        static int Hex(char c) => c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : 0;
        public override string ToString()
        {
            var sb = new StringBuilder(32);
            for (int i = 0; i < 8; i++) sb.Append(((byte)(u0 >> (i * 8))).ToString("x2"));
            for (int i = 0; i < 8; i++) sb.Append(((byte)(u1 >> (i * 8))).ToString("x2"));
            return sb.ToString();
        }
        public static Hash128 Compute(string data)
        {
            using var md5 = System.Security.Cryptography.MD5.Create();
            var h = md5.ComputeHash(Encoding.UTF8.GetBytes(data ?? ""));
            return new Hash128(BitConverter.ToUInt64(h, 0), BitConverter.ToUInt64(h, 8));
        }
        public static Hash128 Compute(byte[] data)
        {
            using var md5 = System.Security.Cryptography.MD5.Create();
            var h = md5.ComputeHash(data ?? new byte[0]);
            return new Hash128(BitConverter.ToUInt64(h, 0), BitConverter.ToUInt64(h, 8));
        }
        public void Append(string data) => this = Compute(ToString() + data);
        public bool Equals(Hash128 o) => u0 == o.u0 && u1 == o.u1;
        public override bool Equals(object o) => o is Hash128 h && Equals(h);
        public override int GetHashCode() => u0.GetHashCode() ^ u1.GetHashCode();
        public int CompareTo(Hash128 o) => u1 != o.u1 ? u1.CompareTo(o.u1) : u0.CompareTo(o.u0);
        public static bool operator ==(Hash128 a, Hash128 b) => a.Equals(b);
        public static bool operator !=(Hash128 a, Hash128 b) => !a.Equals(b);
        public static bool operator <(Hash128 a, Hash128 b) => a.CompareTo(b) < 0;
        public static bool operator >(Hash128 a, Hash128 b) => a.CompareTo(b) > 0;
    }

    public struct CachedAssetBundle
    {
        public string name { get; set; }
        public Hash128 hash { get; set; }
        public CachedAssetBundle(string name, Hash128 hash) { this.name = name; this.hash = hash; }
    }

    public struct Cache
    {
        internal string folder;
        public string path => folder;
        public bool valid => folder != null;
        public bool ready => true;
        public bool readOnly => false;
        public long spaceOccupied => valid && Directory.Exists(folder) ? new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0;
        public long maximumAvailableStorageSpace { get; set; }
        public int expirationDelay { get; set; }
        public int index => 0;
        public bool ClearCache() { if (Directory.Exists(folder)) Directory.Delete(folder, true); return true; }
    }

    // Bundles downloaded with a hash are kept as <GAME_DATA_DIR>/UnityCache/<bundle file name>/<hash>/__data
    public static class Caching
    {
        static string Root => Path.Combine(Application.persistentDataPath, "UnityCache");
        public static bool ready => true;
        public static bool compressionEnabled { get; set; } = true;
        public static int cacheCount => 1;
        public static Cache defaultCache => new Cache { folder = Root };
        public static Cache currentCacheForWriting { get => new Cache { folder = Root }; set { } }
        public static long spaceOccupied => defaultCache.spaceOccupied;
        static string NameOf(string url)
        {
            var s = url ?? "";
            int q = s.IndexOfAny(new[] { '?', '#' }); if (q >= 0) s = s.Substring(0, q);
            var n = s.Substring(s.LastIndexOf('/') + 1);
            return string.IsNullOrEmpty(n) ? "bundle" : n;
        }
        static string DataPath(string url, Hash128 hash) => Path.Combine(Root, NameOf(url), hash.ToString(), "__data");
        public static bool IsVersionCached(string url, Hash128 hash) => File.Exists(DataPath(url, hash));
        public static bool IsVersionCached(CachedAssetBundle b) => File.Exists(DataPath(b.name, b.hash));
        public static bool MarkAsUsed(string url, Hash128 hash)
        {
            var p = DataPath(url, hash);
            if (!File.Exists(p)) return false;
            File.SetLastWriteTimeUtc(p, DateTime.UtcNow);
            return true;
        }
        public static void GetCachedVersions(string assetBundleName, List<Hash128> outCachedVersions)
        {
            outCachedVersions.Clear();
            var d = Path.Combine(Root, NameOf(assetBundleName));
            if (Directory.Exists(d)) foreach (var x in Directory.GetDirectories(d)) outCachedVersions.Add(Hash128.Parse(Path.GetFileName(x)));
        }
        public static bool ClearCachedVersion(string assetBundleName, Hash128 hash)
        {
            var d = Path.GetDirectoryName(DataPath(assetBundleName, hash));
            if (!Directory.Exists(d)) return false;
            Directory.Delete(d, true); return true;
        }
        public static bool ClearOtherCachedVersions(string assetBundleName, Hash128 hash)
        {
            var d = Path.Combine(Root, NameOf(assetBundleName));
            if (!Directory.Exists(d)) return false;
            foreach (var x in Directory.GetDirectories(d)) if (Path.GetFileName(x) != hash.ToString()) Directory.Delete(x, true);
            return true;
        }
        public static bool ClearAllCachedVersions(string assetBundleName)
        {
            var d = Path.Combine(Root, NameOf(assetBundleName));
            if (!Directory.Exists(d)) return false;
            Directory.Delete(d, true); return true;
        }
        public static bool ClearCache() { if (Directory.Exists(Root)) Directory.Delete(Root, true); return true; }
        public static bool ClearCache(int expiration) => ClearCache();
        internal static void Store(string url, Hash128 hash, byte[] bytes)
        {
            try { var p = DataPath(url, hash); Directory.CreateDirectory(Path.GetDirectoryName(p)); File.WriteAllBytes(p, bytes); }
            catch (Exception e) { Debug.LogWarning("Caching: could not store " + url + ": " + e.Message); }
        }
        internal static bool TryRead(string url, Hash128 hash, out byte[] bytes)
        {
            bytes = null;
            var p = DataPath(url, hash);
            if (!File.Exists(p)) return false;
            bytes = File.ReadAllBytes(p);
            return true;
        }
    }
}
