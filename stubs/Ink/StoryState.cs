// Stand-in for the ink runtime's StoryState, VariablesState and InkList (namespace Ink.Runtime):
// the running state of a Story (place, call stack, variables, visit counts, choices), saved to and
// restored from JSON; globals read and written by name; list values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace Ink.Runtime
{
    public class StoryState
    {
        private readonly Story story;
        internal StoryState(Story story) { this.story = story; }

        internal class Data
        {
            public List<Frame> callStack = new List<Frame>();
            public List<object> evalStack = new List<object>();
            public List<object> output = new List<object>();
            public List<Choice> choices = new List<Choice>();
            public Dictionary<string, object> globals = new Dictionary<string, object>();
            public Dictionary<string, int> visits = new Dictionary<string, int>();
            public Dictionary<string, int> turnIndices = new Dictionary<string, int>();
            public List<string> pendingTags = new List<string>();
            public int turnIndex = -1, seed = new Random().Next(100), previousRandom;
            public bool evalMode, ended;
            public string currentText;
            public List<string> currentTags = new List<string>();

            public Data Clone() => new Data
            {
                callStack = callStack.Select(f => f.Clone()).ToList(),
                evalStack = new List<object>(evalStack),
                output = new List<object>(output),
                choices = new List<Choice>(choices),
                globals = new Dictionary<string, object>(globals),
                visits = new Dictionary<string, int>(visits),
                turnIndices = new Dictionary<string, int>(turnIndices),
                pendingTags = new List<string>(pendingTags),
                turnIndex = turnIndex, seed = seed, previousRandom = previousRandom,
                evalMode = evalMode, ended = ended, currentText = currentText,
                currentTags = new List<string>(currentTags),
            };
        }

        /// <summary>The whole running state as JSON, for LoadJson to restore later.</summary>
        public string ToJson()
        {
            Data d = story.data;
            var o = new JsonObject
            {
                ["inkSaveVersion"] = 1,
                ["callstack"] = Frames(d.callStack),
                ["evalStack"] = new JsonArray(d.evalStack.Select(WriteValue).ToArray()),
                ["choices"] = new JsonArray(d.choices.Select(c => (JsonNode)new JsonObject
                {
                    ["text"] = c.text, ["index"] = c.index, ["target"] = c.targetPath, ["inv"] = c.isInvisibleDefault,
                    ["tags"] = new JsonArray(c.tags.Select(t => (JsonNode)t).ToArray()),
                    ["cs"] = Frames(c.callStack),
                }).ToArray()),
                ["variables"] = Map(d.globals),
                ["visits"] = Counts(d.visits),
                ["turnIndices"] = Counts(d.turnIndices),
                ["turnIdx"] = d.turnIndex, ["seed"] = d.seed, ["prevRandom"] = d.previousRandom,
                ["ev"] = d.evalMode, ["ended"] = d.ended,
                ["text"] = d.currentText,
                ["tags"] = new JsonArray(d.currentTags.Select(t => (JsonNode)t).ToArray()),
            };
            return o.ToJsonString();
        }

        /// <summary>Restores a state written by ToJson.</summary>
        public void LoadJson(string json)
        {
            if (!(JsonNode.Parse(json) is JsonObject o) || o["callstack"] == null) throw new StoryException("Not a saved ink state");
            var d = new Data
            {
                callStack = ReadFrames((JsonArray)o["callstack"]),
                evalStack = ((JsonArray)o["evalStack"]).Select(ReadValue).ToList(),
                globals = ((JsonObject)o["variables"]).ToDictionary(kv => kv.Key, kv => ReadValue(kv.Value)),
                visits = ((JsonObject)o["visits"]).ToDictionary(kv => kv.Key, kv => (int)kv.Value),
                turnIndices = ((JsonObject)o["turnIndices"]).ToDictionary(kv => kv.Key, kv => (int)kv.Value),
                turnIndex = (int)o["turnIdx"], seed = (int)o["seed"], previousRandom = (int)o["prevRandom"],
                evalMode = (bool)o["ev"], ended = (bool)o["ended"],
                currentText = (string)o["text"],
                currentTags = ((JsonArray)o["tags"]).Select(t => (string)t).ToList(),
            };
            foreach (JsonNode c in (JsonArray)o["choices"])
            {
                d.choices.Add(new Choice
                {
                    text = (string)c["text"], index = (int)c["index"], targetPath = (string)c["target"],
                    isInvisibleDefault = (bool)c["inv"],
                    tags = ((JsonArray)c["tags"]).Select(t => (string)t).ToList(),
                    callStack = ReadFrames((JsonArray)c["cs"]),
                });
            }
            story.data = d;
        }

        private JsonArray Frames(List<Frame> frames) => new JsonArray(frames.Select(f => (JsonNode)new JsonObject
        {
            ["k"] = (int)f.kind, ["p"] = f.container?.path, ["i"] = f.index, ["ev"] = f.callerEvalMode, ["t"] = Map(f.temps),
        }).ToArray());

        private List<Frame> ReadFrames(JsonArray a) => a.Select(f => new Frame
        {
            kind = (FrameKind)(int)f["k"],
            container = f["p"] == null ? null : story.ContainerAt((string)f["p"]) ?? throw new StoryException("Saved place not in this story: " + (string)f["p"]),
            index = (int)f["i"],
            callerEvalMode = (bool)f["ev"],
            temps = ((JsonObject)f["t"]).ToDictionary(kv => kv.Key, kv => ReadValue(kv.Value)),
        }).ToList();

        private static JsonObject Map(Dictionary<string, object> vars)
        {
            var o = new JsonObject();
            foreach (var kv in vars) o[kv.Key] = WriteValue(kv.Value);
            return o;
        }

        private static JsonObject Counts(Dictionary<string, int> counts)
        {
            var o = new JsonObject();
            foreach (var kv in counts) o[kv.Key] = kv.Value;
            return o;
        }

        private static JsonNode WriteValue(object v) => v switch
        {
            int i => i,
            bool b => b,
            float f => new JsonObject { ["^f"] = f.ToString("R", CultureInfo.InvariantCulture) },
            string s => "^" + s,
            DivertTarget d => new JsonObject { ["^->"] = d.path },
            VarPointer p => new JsonObject { ["^var"] = p.name, ["ci"] = p.contextIndex },
            InkList l => l.ToJson(),
            VoidValue _ => "void",
            _ => null,
        };

        private object ReadValue(JsonNode n)
        {
            switch (n)
            {
                case null: return null;
                case JsonObject o:
                    if (o["^f"] != null) return float.Parse((string)o["^f"], CultureInfo.InvariantCulture);
                    if (o["^->"] != null) return new DivertTarget((string)o["^->"]);
                    if (o["^var"] != null) return new VarPointer((string)o["^var"], (int)o["ci"]);
                    return InkList.FromJson(story, o);
                case JsonValue v:
                    var kind = v.GetValueKind();
                    if (kind == System.Text.Json.JsonValueKind.Number) return (int)v;
                    if (kind == System.Text.Json.JsonValueKind.True) return true;
                    if (kind == System.Text.Json.JsonValueKind.False) return false;
                    string s = (string)v;
                    return s == "void" ? VoidValue.Instance : s.Substring(1);
            }
            return null;
        }
    }

    /// <summary>The story's global variables by name.</summary>
    public class VariablesState
    {
        private readonly Story story;
        internal VariablesState(Story story) { this.story = story; }

        /// <summary>Reads a global (null when not declared); writes only a declared one.</summary>
        public object this[string variableName]
        {
            get
            {
                object v = story.GetGlobal(variableName);
                return v is DivertTarget d ? d.path : v;
            }
            set
            {
                if (!story.HasGlobal(variableName))
                    throw new StoryException("Cannot assign to a variable (" + variableName + ") that hasn't been declared in the story");
                object stored = value switch
                {
                    int or float or string or bool or InkList => value,
                    double d => (float)d,
                    long l => (int)l,
                    _ => throw new StoryException("Invalid value passed to VariableState: " + value),
                };
                story.SetGlobal(variableName, stored);
            }
        }
    }

    /// <summary>An ink list value: items (origin.item) with their numbers.</summary>
    public class InkList
    {
        private readonly Story story;
        internal readonly List<string> origins = new List<string>();
        private readonly Dictionary<string, int> items = new Dictionary<string, int>();
        internal InkList(Story story) { this.story = story; }

        internal int Count => items.Count;
        internal IEnumerable<string> Keys => items.Keys;
        internal bool ContainsKey(string key) => items.ContainsKey(key);
        internal int MinValue => items.Count == 0 ? 0 : items.Values.Min();
        internal int MaxValue => items.Count == 0 ? 0 : items.Values.Max();

        public bool ContainsItemNamed(string itemName) => items.Keys.Any(k => ItemName(k) == itemName);

        /// <summary>Adds the item of that name from this list's own list definitions.</summary>
        public void AddItem(string itemName)
        {
            IEnumerable<string> search = origins.Count > 0 ? origins : story.listDefs.Keys;
            foreach (string origin in search)
            {
                if (story.listDefs.TryGetValue(origin, out Dictionary<string, int> def) && def.TryGetValue(itemName, out int value))
                {
                    items[origin + "." + itemName] = value;
                    if (!origins.Contains(origin)) origins.Add(origin);
                    return;
                }
            }
            throw new StoryException("Could not add the item " + itemName + " to this list because it could not be found in the original list definition in ink.");
        }

        private static string ItemName(string key) => key.Substring(key.IndexOf('.') + 1);

        public override string ToString() => string.Join(", ", items.OrderBy(kv => kv.Value).Select(kv => ItemName(kv.Key)));

        internal InkList Copy()
        {
            var l = new InkList(story);
            l.origins.AddRange(origins);
            foreach (var kv in items) l.items[kv.Key] = kv.Value;
            return l;
        }

        internal InkList Union(InkList other)
        {
            InkList l = Copy();
            foreach (var kv in other.items) l.items[kv.Key] = kv.Value;
            foreach (string o in other.origins) if (!l.origins.Contains(o)) l.origins.Add(o);
            return l;
        }

        internal InkList Without(InkList other)
        {
            InkList l = Copy();
            foreach (string k in other.items.Keys) l.items.Remove(k);
            return l;
        }

        internal InkList Intersect(InkList other)
        {
            InkList l = Copy();
            foreach (string k in items.Keys) if (!other.items.ContainsKey(k)) l.items.Remove(k);
            return l;
        }

        // The item with that number in this list's origins (for list + 1 and the like).
        internal InkList FromValue(object v)
        {
            var l = new InkList(story);
            l.origins.AddRange(origins);
            if (v is int n)
                foreach (string origin in origins)
                    foreach (var kv in story.listDefs[origin])
                        if (kv.Value == n) l.items[origin + "." + kv.Key] = n;
            return l;
        }

        internal InkList All()
        {
            var l = new InkList(story);
            l.origins.AddRange(origins);
            foreach (string origin in origins)
                foreach (var kv in story.listDefs[origin]) l.items[origin + "." + kv.Key] = kv.Value;
            return l;
        }

        internal InkList Invert() => All().Without(this);

        internal InkList MinMax(bool max)
        {
            var l = new InkList(story);
            l.origins.AddRange(origins);
            if (items.Count > 0)
            {
                var kv = max ? items.OrderBy(x => x.Value).Last() : items.OrderBy(x => x.Value).First();
                l.items[kv.Key] = kv.Value;
            }
            return l;
        }

        internal JsonObject ToJson()
        {
            var list = new JsonObject();
            foreach (var kv in items) list[kv.Key] = kv.Value;
            return new JsonObject { ["list"] = list, ["origins"] = new JsonArray(origins.Select(o => (JsonNode)o).ToArray()) };
        }

        internal static InkList FromJson(Story story, JsonObject o)
        {
            var l = new InkList(story);
            if (o["list"] is JsonObject list)
                foreach (var kv in list) l.items[kv.Key] = (int)kv.Value;
            if (o["origins"] is JsonArray origins) l.origins.AddRange(origins.Select(x => (string)x));
            foreach (string k in l.items.Keys)
            {
                string origin = k.Substring(0, Math.Max(k.IndexOf('.'), 0));
                if (origin.Length > 0 && !l.origins.Contains(origin)) l.origins.Add(origin);
            }
            return l;
        }
    }
}
