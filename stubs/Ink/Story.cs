// Stand-in for the ink runtime (namespace Ink.Runtime): loads a story compiled to ink's JSON format
// ({"inkVersion":21,"root":[...],"listDefs":{...}}) and runs it: text, glue, tags, choices, diverts,
// knots/stitches, tunnels and functions, global and temp variables, expressions, conditionals,
// visit counts, lists (basic), END/DONE, and saving/restoring its state as JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace Ink.Runtime
{
    /// <summary>Raised for errors in the story content or in how it is driven.</summary>
    public class StoryException : Exception
    {
        public StoryException(string message) : base(message) { }
    }

    public class Choice
    {
        public string text { get; set; }
        public int index { get; set; }
        internal List<string> tags;
        internal string targetPath;
        internal bool isInvisibleDefault;
        internal List<Frame> callStack;
    }

    public class Story
    {
        internal readonly Container root;
        internal readonly Dictionary<string, Dictionary<string, int>> listDefs = new Dictionary<string, Dictionary<string, int>>();
        internal StoryState.Data data = new StoryState.Data();
        private readonly Dictionary<string, Container> containersByPath = new Dictionary<string, Container>();

        public VariablesState variablesState { get; }
        public StoryState state { get; }

        public Story(string json)
        {
            JsonObject doc = JsonNode.Parse(json) as JsonObject;
            if (doc == null || doc["root"] == null) throw new StoryException("Not a compiled ink story");
            int version = doc["inkVersion"] != null ? (int)doc["inkVersion"] : 0;
            if (version < 19) throw new StoryException("Ink version " + version + " is too old");
            if (doc["listDefs"] is JsonObject defs)
            {
                foreach (var def in defs)
                {
                    var items = new Dictionary<string, int>();
                    foreach (var it in (JsonObject)def.Value) items[it.Key] = (int)it.Value;
                    listDefs[def.Key] = items;
                }
            }
            root = (Container)Loader.Read(this, doc["root"]);
            Index(root, "");
            variablesState = new VariablesState(this);
            state = new StoryState(this);
            ResetState();
        }

        private void Index(Container c, string path)
        {
            c.path = path;
            containersByPath[path] = c;
            for (int i = 0; i < c.content.Count; i++)
                if (c.content[i] is Container sub) Index(sub, Join(path, sub.name ?? i.ToString(CultureInfo.InvariantCulture)));
            foreach (var kv in c.named)
                if (kv.Value.indexInParent < 0) Index(kv.Value, Join(path, kv.Key));
        }
        private static string Join(string a, string b) => a.Length == 0 ? b : a + "." + b;

        internal Container ContainerAt(string path) => containersByPath.TryGetValue(path, out Container c) ? c : null;

        // Starts the story over: globals from their declarations, no visits, at the top.
        private void ResetState()
        {
            data = new StoryState.Data();
            data.callStack.Add(new Frame { kind = FrameKind.Root, container = root, index = 0 });
            if (root.named.TryGetValue("global decl", out Container decl))
            {
                data.callStack[0].container = decl;
                while (Top.container != null) Step();
                data.output.Clear();
                data.evalStack.Clear();
                data.callStack.Clear();
                data.callStack.Add(new Frame { kind = FrameKind.Root, container = root, index = 0 });
            }
            data.ended = false;
        }

        // ---- public surface ----
        public bool canContinue => Top.container != null && !data.ended;
        public string currentText => data.currentText ?? "";
        public List<string> currentTags => data.currentTags;
        public List<Choice> currentChoices => data.choices.Where(c => !c.isInvisibleDefault).ToList();

        /// <summary>Runs the story to the end of the next line and returns that line.</summary>
        public string Continue()
        {
            if (!canContinue) throw new StoryException("Can't continue - check canContinue before calling Continue");
            data.output.Clear();
            StoryState.Data lookahead = null;
            string lineText = null;
            int lineTags = 0;
            while (true)
            {
                if (Top.container == null && !EndOfFlow()) break;
                Step();
                string text = OutputText(out int tags);
                if (lookahead == null)
                {
                    if (text.EndsWith("\n", StringComparison.Ordinal) && text.Trim().Length > 0)
                    {
                        lookahead = data.Clone();
                        lineText = text; lineTags = tags;
                    }
                }
                else if (!text.StartsWith(lineText, StringComparison.Ordinal))
                {
                    lookahead = null; // glue took the newline back
                }
                else if (text.Substring(lineText.Length).Trim().Length > 0 || tags > lineTags)
                {
                    data = lookahead; // the next line has begun: go back to the end of this one
                    break;
                }
            }
            data.currentText = OutputText(out _);
            data.currentTags = data.output.OfType<Tag>().Select(t => t.text).ToList();
            return data.currentText;
        }

        public string ContinueMaximally()
        {
            var sb = new StringBuilder();
            while (canContinue) sb.Append(Continue());
            return sb.ToString();
        }

        public void ChooseChoiceIndex(int choiceIdx)
        {
            List<Choice> choices = currentChoices;
            if (choiceIdx < 0 || choiceIdx >= choices.Count) throw new StoryException("Choice out of range");
            TakeChoice(choices[choiceIdx]);
        }

        // ---- running ----
        internal Frame Top => data.callStack[data.callStack.Count - 1];

        // The flow ran out of content. Returns true when running can go on.
        private bool EndOfFlow()
        {
            if (data.callStack.Count > 1)
            {
                Frame f = Top;
                data.callStack.RemoveAt(data.callStack.Count - 1);
                data.evalMode = f.callerEvalMode;
                if (f.kind == FrameKind.Function) data.evalStack.Add(VoidValue.Instance);
                if (Top.container == null) return false;
                Advance(); // the caller goes on after its call
                return Top.container != null;
            }
            if (!data.choices.Any(c => !c.isInvisibleDefault))
            {
                Choice fallback = data.choices.FirstOrDefault(c => c.isInvisibleDefault);
                if (fallback != null) { TakeChoice(fallback); return true; }
            }
            return false;
        }

        private void TakeChoice(Choice choice)
        {
            data.callStack = choice.callStack.Select(f => f.Clone()).ToList();
            data.choices.Clear();
            data.turnIndex++;
            Container target = ContainerAt(choice.targetPath);
            data.turnIndices[target.path] = data.turnIndex;
            DivertTo(target, 0);
        }

        private void DivertTo(Container c, int index)
        {
            if (index == 0) Visit(c);
            Top.container = c; Top.index = index;
            if (c.content.Count == 0) Advance();
        }

        private void Visit(Container c)
        {
            data.visits.TryGetValue(c.path, out int n);
            data.visits[c.path] = n + 1;
        }

        private void Advance()
        {
            Frame f = Top;
            f.index++;
            while (f.container != null && f.index >= f.container.content.Count)
            {
                if (f.container.parent == null || f.container.indexInParent < 0) { f.container = null; break; }
                f.index = f.container.indexInParent + 1;
                f.container = f.container.parent;
            }
        }

        internal void Step()
        {
            Frame f = Top;
            object o = f.container.content[f.index];
            if (o is Container sub)
            {
                Visit(sub);
                f.container = sub; f.index = 0;
                if (sub.content.Count == 0) Advance();
                return;
            }
            if (!Perform(o)) Advance();
        }

        // Runs one instruction. Returns true when it moved the pointer itself.
        private bool Perform(object o)
        {
            switch (o)
            {
                case Text t:
                    if (data.evalMode) data.evalStack.Add(t.text); else data.output.Add(t);
                    return false;
                case Glue _:
                    data.output.Add(o);
                    return false;
                case Tag _:
                    data.output.Add(o);
                    return false;
                case Cmd c:
                    return Command(c);
                case Op op:
                    NativeOp(op.name);
                    return false;
                case Divert d:
                    return DoDivert(d);
                case ChoicePoint cp:
                    MakeChoice(cp);
                    return false;
                case VarRef v:
                    data.evalStack.Add(ReadVar(v.name));
                    return false;
                case ReadCount rc:
                {
                    Container c = Resolve(rc, rc.path) as Container;
                    data.visits.TryGetValue(c?.path ?? "", out int n);
                    data.evalStack.Add(n);
                    return false;
                }
                case Assign a:
                    AssignVar(a, Pop());
                    return false;
                case ValueNode vn:
                    object value = vn.value is InkList l ? l.Copy() : vn.value;
                    if (data.evalMode) data.evalStack.Add(value); else data.output.Add(new Text(Stringify(value)));
                    return false;
            }
            return false;
        }

        private bool Command(Cmd c)
        {
            switch (c.name)
            {
                case "ev": data.evalMode = true; break;
                case "/ev": data.evalMode = false; break;
                case "out":
                {
                    object v = Pop();
                    if (!(v is VoidValue)) data.output.Add(new Text(Stringify(v)));
                    break;
                }
                case "pop": Pop(); break;
                case "du": data.evalStack.Add(data.evalStack[data.evalStack.Count - 1]); break;
                case "nop": break;
                case "void": data.evalStack.Add(VoidValue.Instance); break;
                case "str": data.output.Add(new Marker()); data.evalMode = false; break;
                case "/str":
                {
                    int m = data.output.FindLastIndex(x => x is Marker);
                    List<object> part = data.output.Skip(m + 1).ToList();
                    data.output.RemoveRange(m, data.output.Count - m);
                    data.pendingTags.AddRange(part.OfType<Tag>().Select(t => t.text));
                    data.evalMode = true;
                    data.evalStack.Add(Compose(part, out _).Trim());
                    break;
                }
                case "#": data.output.Add(new TagMarker()); break;
                case "/#":
                {
                    int m = data.output.FindLastIndex(x => x is TagMarker);
                    List<object> part = data.output.Skip(m + 1).ToList();
                    data.output.RemoveRange(m, data.output.Count - m);
                    data.output.Add(new Tag(Compose(part, out _).Trim()));
                    break;
                }
                case "choiceCnt": data.evalStack.Add(data.choices.Count(x => !x.isInvisibleDefault)); break;
                case "turns": data.evalStack.Add(data.turnIndex); break;
                case "turn":
                {
                    var target = Pop() as DivertTarget;
                    Container tc = target != null ? Resolve(root, target.path) as Container : null;
                    data.evalStack.Add(tc != null && data.turnIndices.TryGetValue(tc.path, out int t) ? data.turnIndex - t : -1);
                    break;
                }
                case "readc":
                {
                    var target = Pop() as DivertTarget;
                    Container tc = target != null ? Resolve(root, target.path) as Container : null;
                    data.visits.TryGetValue(tc?.path ?? "", out int n);
                    data.evalStack.Add(n);
                    break;
                }
                case "visit":
                {
                    data.visits.TryGetValue(Top.container.path, out int n);
                    data.evalStack.Add(n - 1);
                    break;
                }
                case "seq":
                {
                    int count = ToInt(Pop()), seqCount = ToInt(Pop());
                    int iteration = seqCount / Math.Max(count, 1);
                    int[] order = Enumerable.Range(0, count).ToArray();
                    var rnd = new Random(data.seed + Top.container.path.GetHashCode() + iteration);
                    for (int i = count - 1; i > 0; i--) { int j = rnd.Next(i + 1); (order[i], order[j]) = (order[j], order[i]); }
                    data.evalStack.Add(count > 0 ? order[seqCount % count] : 0);
                    break;
                }
                case "rnd":
                {
                    int max = ToInt(Pop()), min = ToInt(Pop());
                    var rnd = new Random(data.seed + data.previousRandom);
                    data.previousRandom = rnd.Next();
                    data.evalStack.Add(min + (max >= min ? data.previousRandom % (max - min + 1) : 0));
                    break;
                }
                case "srnd": data.seed = ToInt(Pop()); data.previousRandom = 0; data.evalStack.Add(VoidValue.Instance); break;
                case "done":
                    Top.container = null;
                    return true;
                case "end":
                    data.callStack.RemoveRange(1, data.callStack.Count - 1);
                    Top.container = null;
                    data.ended = true;
                    return true;
                case "~ret":
                case "->->":
                {
                    Frame f = Top;
                    data.callStack.RemoveAt(data.callStack.Count - 1);
                    data.evalMode = f.callerEvalMode;
                    if (c.name == "->->" && data.evalStack.Count > 0 && data.evalStack[data.evalStack.Count - 1] is DivertTarget over)
                    {
                        Pop();
                        Top.container = null;
                        DoDivert(new Divert { target = over.path, parent = root });
                        return true;
                    }
                    if (Top.container == null) return true;
                    Advance(); // the caller goes on after its call
                    return true;
                }
                case "thread":
                    throw new StoryException("Threads are not supported");
                default:
                    throw new StoryException("Unknown command: " + c.name);
            }
            return false;
        }

        private bool DoDivert(Divert d)
        {
            if (d.conditional && !Truthy(Pop())) return false;
            string target = d.target;
            if (d.isVariable)
            {
                object v = ReadVar(d.target);
                if (!(v is DivertTarget dt)) throw new StoryException("Variable " + d.target + " holds no divert target");
                target = dt.path;
            }
            if (d.kind == DivertKind.External)
                throw new StoryException("External function " + target + " is not bound");
            Node node = Resolve(d.parent != null ? (Node)d : root, target);
            if (node == null) throw new StoryException("Divert target not found: " + target);
            if (d.kind != DivertKind.Plain)
            {
                // the return place is the instruction after the call
                data.callStack.Add(new Frame
                {
                    kind = d.kind == DivertKind.Function ? FrameKind.Function : FrameKind.Tunnel,
                    callerEvalMode = data.evalMode,
                });
                data.evalMode = false;
            }
            if (node is Container c) DivertTo(c, 0);
            else DivertTo(node.parent, node.parent.content.IndexOf(node));
            return true;
        }

        private void MakeChoice(ChoicePoint cp)
        {
            bool show = true;
            if ((cp.flags & 1) != 0) show = Truthy(Pop());
            string choiceOnly = (cp.flags & 4) != 0 ? Stringify(Pop()) : "";
            string start = (cp.flags & 2) != 0 ? Stringify(Pop()) : "";
            List<string> tags = new List<string>(data.pendingTags);
            data.pendingTags.Clear();
            Container target = Resolve(cp, cp.path) as Container;
            if (target == null) throw new StoryException("Choice target not found: " + cp.path);
            if ((cp.flags & 16) != 0 && data.visits.TryGetValue(target.path, out int seen) && seen > 0) show = false;
            if (!show) return;
            data.choices.Add(new Choice
            {
                text = (start + choiceOnly).Trim(),
                index = data.choices.Count(x => !x.isInvisibleDefault),
                tags = tags,
                targetPath = target.path,
                isInvisibleDefault = (cp.flags & 8) != 0,
                callStack = data.callStack.Select(f => f.Clone()).ToList(),
            });
        }

        // ---- variables ----
        private object ReadVar(string name)
        {
            object v = null;
            if (!Top.temps.TryGetValue(name, out v) && !data.globals.TryGetValue(name, out v))
                throw new StoryException("Variable not found: " + name);
            while (v is VarPointer p)
            {
                var frame = p.contextIndex > 0 && p.contextIndex <= data.callStack.Count ? data.callStack[p.contextIndex - 1] : null;
                if (frame != null && frame.temps.TryGetValue(p.name, out object t)) v = t;
                else if (data.globals.TryGetValue(p.name, out object g)) v = g;
                else throw new StoryException("Variable not found: " + p.name);
            }
            return v;
        }

        private void AssignVar(Assign a, object value)
        {
            if (value is VarPointer vp && vp.contextIndex == -1)
                value = new VarPointer(vp.name, Top.temps.ContainsKey(vp.name) ? data.callStack.Count : 0);
            if (a.global || (a.reassign && !Top.temps.ContainsKey(a.name) && data.globals.ContainsKey(a.name)))
            {
                data.globals[a.name] = value;
                return;
            }
            if (a.reassign && Top.temps.TryGetValue(a.name, out object old) && old is VarPointer p)
            {
                var frame = p.contextIndex > 0 && p.contextIndex <= data.callStack.Count ? data.callStack[p.contextIndex - 1] : null;
                if (frame != null) frame.temps[p.name] = value; else data.globals[p.name] = value;
                return;
            }
            Top.temps[a.name] = value;
        }

        internal object GetGlobal(string name) => data.globals.TryGetValue(name, out object v) ? v : null;
        internal bool HasGlobal(string name) => data.globals.ContainsKey(name);
        internal void SetGlobal(string name, object v) => data.globals[name] = v;

        // ---- values and operators ----
        private object Pop()
        {
            if (data.evalStack.Count == 0) throw new StoryException("Evaluation stack is empty");
            object v = data.evalStack[data.evalStack.Count - 1];
            data.evalStack.RemoveAt(data.evalStack.Count - 1);
            return v;
        }

        internal static bool Truthy(object v) => v switch
        {
            bool b => b,
            int i => i != 0,
            float f => f != 0,
            string s => s.Length > 0,
            InkList l => l.Count > 0,
            null => false,
            _ => true,
        };

        private static int ToInt(object v) => v switch
        {
            int i => i,
            float f => (int)f,
            bool b => b ? 1 : 0,
            string s => int.TryParse(s, out int r) ? r : 0,
            _ => 0,
        };
        private static float ToFloat(object v) => v is float f ? f : ToInt(v);

        internal static string Stringify(object v) => v switch
        {
            null => "",
            VoidValue _ => "",
            bool b => b ? "true" : "false",
            float f => f.ToString("0.#######", CultureInfo.InvariantCulture),
            int i => i.ToString(CultureInfo.InvariantCulture),
            DivertTarget d => d.path,
            _ => v.ToString(),
        };

        private static readonly HashSet<string> unaryOps = new HashSet<string>
            { "!", "_", "INT", "FLOOR", "CEILING", "FLOAT", "LIST_COUNT", "LIST_MIN", "LIST_MAX", "LIST_VALUE", "LIST_ALL", "LIST_INVERT" };

        private void NativeOp(string name)
        {
            if (unaryOps.Contains(name))
            {
                object a = Pop();
                data.evalStack.Add(name switch
                {
                    "!" => (object)!Truthy(a),
                    "_" => a is float f ? -f : (object)(-ToInt(a)),
                    "INT" => ToInt(a),
                    "FLOOR" => a is float f2 ? (float)Math.Floor(f2) : a,
                    "CEILING" => a is float f3 ? (float)Math.Ceiling(f3) : a,
                    "FLOAT" => ToFloat(a),
                    "LIST_COUNT" => (a as InkList)?.Count ?? 0,
                    "LIST_VALUE" => (a as InkList)?.MaxValue ?? 0,
                    "LIST_ALL" => (a as InkList)?.All() ?? a,
                    "LIST_INVERT" => (a as InkList)?.Invert() ?? a,
                    "LIST_MIN" => (a as InkList)?.MinMax(false) ?? a,
                    _ => (a as InkList)?.MinMax(true) ?? a,
                });
                return;
            }
            object y = Pop(), x = Pop();
            data.evalStack.Add(Binary(name, x, y));
        }

        private static object Binary(string op, object x, object y)
        {
            if (op == "&&") return Truthy(x) && Truthy(y);
            if (op == "||") return Truthy(x) || Truthy(y);
            if (x is InkList lx)
            {
                InkList ly = y as InkList ?? lx.FromValue(y);
                switch (op)
                {
                    case "+": return lx.Union(ly);
                    case "-": return lx.Without(ly);
                    case "^": return lx.Intersect(ly);
                    case "?": return ly.Keys.All(lx.ContainsKey);
                    case "!?": return !ly.Keys.All(lx.ContainsKey);
                    case "==": return lx.Count == ly.Count && ly.Keys.All(lx.ContainsKey);
                    case "!=": return !(lx.Count == ly.Count && ly.Keys.All(lx.ContainsKey));
                    case ">": return lx.Count > 0 && (ly.Count == 0 || lx.MinValue > ly.MaxValue);
                    case "<": return ly.Count > 0 && (lx.Count == 0 || lx.MaxValue < ly.MinValue);
                    case ">=": return lx.Count > 0 && (ly.Count == 0 || (lx.MinValue >= ly.MinValue && lx.MaxValue >= ly.MaxValue));
                    case "<=": return ly.Count > 0 && (lx.Count == 0 || (lx.MaxValue <= ly.MaxValue && lx.MinValue <= ly.MinValue));
                }
            }
            if (x is string || y is string)
            {
                string a = Stringify(x), b = Stringify(y);
                switch (op)
                {
                    case "+": return a + b;
                    case "==": return a == b;
                    case "!=": return a != b;
                    case "?": return a.Contains(b);
                    case "!?": return !a.Contains(b);
                }
                throw new StoryException("Operator " + op + " can't be used on strings");
            }
            if (x is DivertTarget dx && y is DivertTarget dy)
            {
                if (op == "==") return dx.path == dy.path;
                if (op == "!=") return dx.path != dy.path;
            }
            if (x is float || y is float)
            {
                float a = ToFloat(x), b = ToFloat(y);
                switch (op)
                {
                    case "+": return a + b;
                    case "-": return a - b;
                    case "*": return a * b;
                    case "/": return a / b;
                    case "%": return a % b;
                    case "POW": return (float)Math.Pow(a, b);
                    case "MIN": return Math.Min(a, b);
                    case "MAX": return Math.Max(a, b);
                    case "==": return a == b;
                    case "!=": return a != b;
                    case ">": return a > b;
                    case "<": return a < b;
                    case ">=": return a >= b;
                    case "<=": return a <= b;
                }
            }
            else
            {
                int a = ToInt(x), b = ToInt(y);
                switch (op)
                {
                    case "+": return a + b;
                    case "-": return a - b;
                    case "*": return a * b;
                    case "/": return a / b;
                    case "%": return a % b;
                    case "POW": return (float)Math.Pow(a, b);
                    case "MIN": return Math.Min(a, b);
                    case "MAX": return Math.Max(a, b);
                    case "==": return a == b;
                    case "!=": return a != b;
                    case ">": return a > b;
                    case "<": return a < b;
                    case ">=": return a >= b;
                    case "<=": return a <= b;
                }
            }
            throw new StoryException("Unknown operator: " + op);
        }

        // ---- output ----
        private string OutputText(out int tags) => Compose(data.output, out tags);

        // Joins output pieces into text: glue swallows the line breaks around it, no blank lines,
        // spaces trimmed at line ends and runs of spaces made one.
        internal static string Compose(List<object> items, out int tags)
        {
            tags = 0;
            var sb = new StringBuilder();
            bool glued = false;
            foreach (object o in items)
            {
                if (o is Tag) { tags++; continue; }
                if (o is Marker) break; // a string being built for an expression is no output yet
                if (o is TagMarker) { tags++; break; }
                if (o is Glue)
                {
                    while (sb.Length > 0 && sb[sb.Length - 1] == '\n') sb.Length--;
                    glued = true;
                    continue;
                }
                if (!(o is Text t)) continue;
                if (t.text == "\n")
                {
                    if (glued || sb.Length == 0 || sb[sb.Length - 1] == '\n') continue;
                    sb.Append('\n');
                    continue;
                }
                if (t.text.Trim().Length > 0) glued = false;
                sb.Append(t.text);
            }
            var lines = sb.ToString().Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Replace('\t', ' ');
                while (line.Contains("  ")) line = line.Replace("  ", " ");
                lines[i] = line.Trim(' ');
            }
            return string.Join("\n", lines);
        }

        // ---- paths ----
        internal Node Resolve(Node from, string path)
        {
            string[] parts = path.Split('.');
            Node cur = root;
            int i = 0;
            if (path.StartsWith(".", StringComparison.Ordinal)) { cur = from; i = 1; }
            for (; i < parts.Length && cur != null; i++)
            {
                string p = parts[i];
                if (p == "^") { cur = cur.parent; continue; }
                if (!(cur is Container c)) return null;
                if (int.TryParse(p, NumberStyles.Integer, CultureInfo.InvariantCulture, out int idx))
                    cur = idx >= 0 && idx < c.content.Count ? c.content[idx] as Node : null;
                else
                    cur = c.Named(p);
            }
            return cur;
        }
    }

    // ---- story content ----
    internal class Node { public Container parent; }

    internal class Container : Node
    {
        public string name;
        public string path;
        public int indexInParent = -1;
        public readonly List<object> content = new List<object>();
        public readonly Dictionary<string, Container> named = new Dictionary<string, Container>();
        public Container Named(string n)
        {
            if (named.TryGetValue(n, out Container c)) return c;
            foreach (object o in content) if (o is Container sub && sub.name == n) return sub;
            return null;
        }
    }

    internal class Text : Node { public readonly string text; public Text(string t) { text = t; } }
    internal class Glue : Node { }
    internal class Tag : Node { public readonly string text; public Tag(string t) { text = t; } }
    internal class Marker { }
    internal class TagMarker { }
    internal class Cmd : Node { public string name; }
    internal class Op : Node { public string name; }
    internal enum DivertKind { Plain, Function, Tunnel, External }
    internal class Divert : Node { public string target; public bool isVariable, conditional; public DivertKind kind; }
    internal class ChoicePoint : Node { public string path; public int flags; }
    internal class VarRef : Node { public string name; }
    internal class ReadCount : Node { public string path; }
    internal class Assign : Node { public string name; public bool global, reassign; }
    internal class ValueNode : Node { public object value; }

    internal sealed class VoidValue { public static readonly VoidValue Instance = new VoidValue(); }
    internal class DivertTarget { public readonly string path; public DivertTarget(string p) { path = p; } public override string ToString() => path; }
    internal class VarPointer { public readonly string name; public readonly int contextIndex; public VarPointer(string n, int ci) { name = n; contextIndex = ci; } }

    internal enum FrameKind { Root, Tunnel, Function }

    internal class Frame
    {
        public FrameKind kind;
        public Container container;
        public int index;
        public bool callerEvalMode;
        public Dictionary<string, object> temps = new Dictionary<string, object>();
        public Frame Clone() => new Frame
        {
            kind = kind, container = container, index = index, callerEvalMode = callerEvalMode,
            temps = temps.ToDictionary(kv => kv.Key, kv => kv.Value is InkList l ? l.Copy() : kv.Value),
        };
    }

    internal static class Loader
    {
        private static readonly HashSet<string> commands = new HashSet<string>
        {
            "ev", "/ev", "out", "pop", "~ret", "->->", "du", "str", "/str", "nop", "choiceCnt", "turns", "turn",
            "readc", "rnd", "srnd", "visit", "seq", "thread", "done", "end", "void", "#", "/#",
        };

        public static object Read(Story story, JsonNode token)
        {
            switch (token)
            {
                case JsonArray arr:
                {
                    var c = new Container();
                    for (int i = 0; i < arr.Count; i++)
                    {
                        if (i == arr.Count - 1 && (arr[i] == null || arr[i] is JsonObject))
                        {
                            if (arr[i] is JsonObject meta)
                            {
                                foreach (var kv in meta)
                                {
                                    if (kv.Key == "#n") c.name = (string)kv.Value;
                                    else if (kv.Key == "#f") { }
                                    else if (Read(story, kv.Value) is Container sub) { sub.name = kv.Key; sub.parent = c; c.named[kv.Key] = sub; }
                                }
                            }
                            break;
                        }
                        object item = Read(story, arr[i]);
                        if (item is Node n) n.parent = c;
                        if (item is Container sc)
                        {
                            sc.indexInParent = c.content.Count;
                            if (sc.name != null) c.named[sc.name] = sc;
                        }
                        c.content.Add(item);
                    }
                    return c;
                }
                case JsonValue v:
                {
                    var kind = v.GetValueKind();
                    if (kind == System.Text.Json.JsonValueKind.True) return new ValueNode { value = true };
                    if (kind == System.Text.Json.JsonValueKind.False) return new ValueNode { value = false };
                    if (kind == System.Text.Json.JsonValueKind.Number)
                    {
                        string raw = v.ToJsonString();
                        if (raw.Contains('.') || raw.Contains('e') || raw.Contains('E'))
                            return new ValueNode { value = float.Parse(raw, CultureInfo.InvariantCulture) };
                        return new ValueNode { value = int.Parse(raw, CultureInfo.InvariantCulture) };
                    }
                    string s = (string)v;
                    if (s.StartsWith("^", StringComparison.Ordinal)) return new Text(s.Substring(1));
                    if (s == "\n") return new Text("\n");
                    if (s == "<>") return new Glue();
                    if (commands.Contains(s)) return new Cmd { name = s };
                    return new Op { name = s };
                }
                case JsonObject o:
                {
                    if (o["^->"] != null) return new ValueNode { value = new DivertTarget((string)o["^->"]) };
                    if (o["^var"] != null) return new ValueNode { value = new VarPointer((string)o["^var"], o["ci"] != null ? (int)o["ci"] : -1) };
                    if (o["->"] != null)
                        return new Divert { target = (string)o["->"], isVariable = o["var"] != null && (bool)o["var"], conditional = o["c"] != null && (bool)o["c"] };
                    if (o["f()"] != null) return new Divert { target = (string)o["f()"], kind = DivertKind.Function, isVariable = o["var"] != null && (bool)o["var"] };
                    if (o["->t->"] != null) return new Divert { target = (string)o["->t->"], kind = DivertKind.Tunnel, isVariable = o["var"] != null && (bool)o["var"] };
                    if (o["x()"] != null) return new Divert { target = (string)o["x()"], kind = DivertKind.External };
                    if (o["*"] != null) return new ChoicePoint { path = (string)o["*"], flags = o["flg"] != null ? (int)o["flg"] : 0 };
                    if (o["VAR?"] != null) return new VarRef { name = (string)o["VAR?"] };
                    if (o["CNT?"] != null) return new ReadCount { path = (string)o["CNT?"] };
                    if (o["VAR="] != null) return new Assign { name = (string)o["VAR="], global = true, reassign = o["re"] != null && (bool)o["re"] };
                    if (o["temp="] != null) return new Assign { name = (string)o["temp="], reassign = o["re"] != null && (bool)o["re"] };
                    if (o["#"] != null) return new Tag((string)o["#"]);
                    if (o["list"] != null) return new ValueNode { value = InkList.FromJson(story, o) };
                    throw new StoryException("Unknown ink content: " + o.ToJsonString());
                }
            }
            throw new StoryException("Unknown ink content");
        }
    }
}
