// Stand-in for the SimpleJSON library (namespace SimpleJSON): a JSON tree with lenient reads.
// Nodes: JSONObject, JSONArray, JSONString, JSONNumber, JSONBool, JSONNull. Reading a missing key
// gives an empty node that equals null, reads as "" / 0 / false, and adds itself to its parent
// when it is written to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public enum JSONNodeType { Array = 1, Object = 2, String = 3, Number = 4, NullValue = 5, Boolean = 6, None = 7 }

    public abstract class JSONNode : IEnumerable
    {
        public abstract JSONNodeType Tag { get; }
        public bool IsArray => Tag == JSONNodeType.Array;
        public bool IsObject => Tag == JSONNodeType.Object;
        public bool IsNull => Tag == JSONNodeType.NullValue || Tag == JSONNodeType.None;

        public virtual JSONNode this[int index] { get => null; set { } }
        public virtual JSONNode this[string key] { get => null; set { } }
        public virtual string Value { get => ""; set { } }
        public virtual int Count => 0;

        public virtual void Add(string key, JSONNode item) { }
        public virtual void Add(JSONNode item) => Add(null, item);
        public virtual JSONNode Remove(string key) => null;
        public virtual JSONNode Remove(int index) => null;
        public virtual IEnumerable<JSONNode> Children { get { yield break; } }

        protected virtual IEnumerator<KeyValuePair<string, JSONNode>> Pairs() { yield break; }
        public Enumerator GetEnumerator() => new Enumerator(Pairs());
        IEnumerator IEnumerable.GetEnumerator() => Pairs();

        public struct Enumerator
        {
            private readonly IEnumerator<KeyValuePair<string, JSONNode>> inner;
            internal Enumerator(IEnumerator<KeyValuePair<string, JSONNode>> inner) { this.inner = inner; }
            public KeyValuePair<string, JSONNode> Current => inner.Current;
            public bool MoveNext() => inner != null && inner.MoveNext();
        }

        // ---- typed reads and writes ----
        public virtual double AsDouble
        {
            get => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0.0;
            set => Set(new JSONNumber(value));
        }
        public virtual int AsInt { get => (int)AsDouble; set => AsDouble = value; }
        public virtual float AsFloat { get => (float)AsDouble; set => AsDouble = value; }
        public virtual bool AsBool
        {
            get
            {
                string v = Value;
                if (bool.TryParse(v, out bool b)) return b;
                if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d != 0.0;
                return !string.IsNullOrEmpty(v);
            }
            set => Set(new JSONBool(value));
        }
        public virtual JSONArray AsArray => this as JSONArray;
        public virtual JSONObject AsObject => this as JSONObject;

        // Replaces this node's content by another node's; only a lazy missing node can do this.
        internal virtual void Set(JSONNode node) { Value = node.Value; }

        // ---- conversions ----
        public static implicit operator JSONNode(string s) => s == null ? JSONNull.Instance : new JSONString(s);
        public static implicit operator string(JSONNode d) => d == null ? null : d.Value;
        public static implicit operator JSONNode(double n) => new JSONNumber(n);
        public static implicit operator double(JSONNode d) => d == null ? 0 : d.AsDouble;
        public static implicit operator JSONNode(float n) => new JSONNumber(n);
        public static implicit operator float(JSONNode d) => d == null ? 0 : d.AsFloat;
        public static implicit operator JSONNode(int n) => new JSONNumber(n);
        public static implicit operator int(JSONNode d) => d == null ? 0 : d.AsInt;
        public static implicit operator JSONNode(long n) => new JSONNumber(n);
        public static implicit operator long(JSONNode d) =>
            d == null ? 0 : long.TryParse(d.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : (long)d.AsDouble;
        public static implicit operator JSONNode(bool b) => new JSONBool(b);
        public static implicit operator bool(JSONNode d) => d != null && d.AsBool;

        private static bool IsNullish(object o) => o is null || (o is JSONNode n && n.IsNull);
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool an = IsNullish(a), bn = IsNullish(b);
            if (an || bn) return an && bn;
            return a.Equals(b);
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => ReferenceEquals(this, obj) || (IsNull && IsNullish(obj));
        public override int GetHashCode() => base.GetHashCode();

        // ---- text ----
        public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
        internal abstract void Write(StringBuilder sb);

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("X4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        public static JSONNode Parse(string text) => JSONParser.Parse(text);
    }

    public static class JSON
    {
        public static JSONNode Parse(string text) => JSONNode.Parse(text);
    }

    public class JSONObject : JSONNode
    {
        private readonly OrderedDictionary<string, JSONNode> dict = new OrderedDictionary<string, JSONNode>();
        public override JSONNodeType Tag => JSONNodeType.Object;
        public override int Count => dict.Count;
        public override JSONNode this[string key]
        {
            get => key != null && dict.TryGetValue(key, out JSONNode n) ? n : new JSONLazyCreator(this, key);
            set { if (key != null) dict[key] = value ?? JSONNull.Instance; }
        }
        public override JSONNode this[int index]
        {
            get => index < 0 || index >= dict.Count ? null : dict.GetAt(index).Value;
            set { if (index >= 0 && index < dict.Count) dict.SetAt(index, value ?? JSONNull.Instance); }
        }
        public override void Add(string key, JSONNode item)
        {
            if (key == null) key = Guid.NewGuid().ToString();
            dict[key] = item ?? JSONNull.Instance;
        }
        public override JSONNode Remove(string key) => key != null && dict.Remove(key, out JSONNode n) ? n : null;
        public override JSONNode Remove(int index)
        {
            if (index < 0 || index >= dict.Count) return null;
            JSONNode n = dict.GetAt(index).Value; dict.RemoveAt(index); return n;
        }
        protected override IEnumerator<KeyValuePair<string, JSONNode>> Pairs() => new List<KeyValuePair<string, JSONNode>>(dict).GetEnumerator();
        public override IEnumerable<JSONNode> Children => new List<JSONNode>(dict.Values);
        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var kv in dict)
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, kv.Key);
                sb.Append(':');
                kv.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> list = new List<JSONNode>();
        public override JSONNodeType Tag => JSONNodeType.Array;
        public override int Count => list.Count;
        public override JSONNode this[int index]
        {
            get => index < 0 || index >= list.Count ? new JSONLazyCreator(this) : list[index];
            set
            {
                if (index < 0 || index >= list.Count) list.Add(value ?? JSONNull.Instance);
                else list[index] = value ?? JSONNull.Instance;
            }
        }
        public override JSONNode this[string key] { get => new JSONLazyCreator(this); set => list.Add(value ?? JSONNull.Instance); }
        public override void Add(string key, JSONNode item) => list.Add(item ?? JSONNull.Instance);
        public override JSONNode Remove(int index)
        {
            if (index < 0 || index >= list.Count) return null;
            JSONNode n = list[index]; list.RemoveAt(index); return n;
        }
        protected override IEnumerator<KeyValuePair<string, JSONNode>> Pairs()
        {
            foreach (JSONNode n in new List<JSONNode>(list)) yield return new KeyValuePair<string, JSONNode>(string.Empty, n);
        }
        public override IEnumerable<JSONNode> Children => new List<JSONNode>(list);
        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                list[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONString : JSONNode
    {
        private string data;
        public JSONString(string data) { this.data = data ?? ""; }
        public override JSONNodeType Tag => JSONNodeType.String;
        public override string Value { get => data; set => data = value ?? ""; }
        public override bool Equals(object obj) => base.Equals(obj) || (obj is string s && s == data) || (obj is JSONString o && o.data == data);
        public override int GetHashCode() => data.GetHashCode();
        internal override void Write(StringBuilder sb) => WriteString(sb, data);
    }

    public class JSONNumber : JSONNode
    {
        private double data;
        public JSONNumber(double data) { this.data = data; }
        public override JSONNodeType Tag => JSONNodeType.Number;
        public override string Value
        {
            get => data.ToString("R", CultureInfo.InvariantCulture);
            set { if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v)) data = v; }
        }
        public override double AsDouble { get => data; set => data = value; }
        public override bool Equals(object obj)
        {
            if (base.Equals(obj)) return true;
            if (obj is JSONNumber n) return n.data == data;
            if (obj is IConvertible c && !(obj is string) && !(obj is bool)) return Convert.ToDouble(c, CultureInfo.InvariantCulture) == data;
            return false;
        }
        public override int GetHashCode() => data.GetHashCode();
        internal override void Write(StringBuilder sb) => sb.Append(Value);
    }

    public class JSONBool : JSONNode
    {
        private bool data;
        public JSONBool(bool data) { this.data = data; }
        public override JSONNodeType Tag => JSONNodeType.Boolean;
        public override string Value { get => data ? "true" : "false"; set { if (bool.TryParse(value, out bool b)) data = b; } }
        public override bool AsBool { get => data; set => data = value; }
        public override bool Equals(object obj) => base.Equals(obj) || (obj is bool b && b == data) || (obj is JSONBool o && o.data == data);
        public override int GetHashCode() => data.GetHashCode();
        internal override void Write(StringBuilder sb) => sb.Append(Value);
    }

    public class JSONNull : JSONNode
    {
        public static JSONNull Instance => new JSONNull();
        public override JSONNodeType Tag => JSONNodeType.NullValue;
        public override string Value { get => "null"; set { } }
        public override bool AsBool { get => false; set { } }
        public override int GetHashCode() => 0;
        internal override void Write(StringBuilder sb) => sb.Append("null");
    }

    // A node read from a missing key or index. It equals null and reads empty; writing to it
    // (a value, a key, an item) puts a real node in its parent at that key.
    internal class JSONLazyCreator : JSONNode
    {
        private JSONNode parent;
        private readonly string key;
        private JSONNode made;
        public JSONLazyCreator(JSONNode parent, string key = null) { this.parent = parent; this.key = key; }
        public override JSONNodeType Tag => JSONNodeType.None;

        private T Make<T>(T node) where T : JSONNode
        {
            if (parent != null)
            {
                if (key == null) parent.Add(node); else parent.Add(key, node);
                parent = null;
            }
            made = node;
            return node;
        }
        internal override void Set(JSONNode node) => Make(node);
        public override string Value { get => ""; set => Make(new JSONString(value)); }
        public override JSONNode this[int index]
        {
            get => made != null ? made[index] : new JSONLazyCreator(this);
            set => (made ?? Make(new JSONArray())).Add(value);
        }
        public override JSONNode this[string key]
        {
            get => made != null ? made[key] : new JSONLazyCreator(this, key);
            set => (made ?? Make(new JSONObject()))[key] = value;
        }
        public override void Add(string key, JSONNode item)
        {
            if (made != null) { made.Add(key, item); return; }
            if (key == null) Make(new JSONArray()).Add(item); else Make(new JSONObject()).Add(key, item);
        }
        public override JSONArray AsArray => made as JSONArray ?? Make(new JSONArray());
        public override JSONObject AsObject => made as JSONObject ?? Make(new JSONObject());
        public override double AsDouble { get => 0; set => Make(new JSONNumber(value)); }
        public override bool AsBool { get => false; set => Make(new JSONBool(value)); }
        public override bool Equals(object obj) => obj is null || ReferenceEquals(this, obj) || (obj is JSONNode n && n.IsNull);
        public override int GetHashCode() => 0;
        public override string ToString() => "";
        internal override void Write(StringBuilder sb) => sb.Append("null");
    }

    // Reads JSON text. Lenient: single quotes, unquoted words, trailing commas and // comments pass.
    internal static class JSONParser
    {
        public static JSONNode Parse(string text)
        {
            if (text == null) return null;
            int i = 0;
            SkipWs(text, ref i);
            if (i >= text.Length) return null;
            JSONNode n = ReadValue(text, ref i);
            return n;
        }

        private static void SkipWs(string s, ref int i)
        {
            while (i < s.Length)
            {
                if (char.IsWhiteSpace(s[i]) || s[i] == '\uFEFF') i++;
                else if (s[i] == '/' && i + 1 < s.Length && s[i + 1] == '/') { while (i < s.Length && s[i] != '\n') i++; }
                else break;
            }
        }

        private static JSONNode ReadValue(string s, ref int i)
        {
            SkipWs(s, ref i);
            if (i >= s.Length) throw new FormatException("JSON Parse: unexpected end of text");
            char c = s[i];
            if (c == '{')
            {
                var obj = new JSONObject();
                i++;
                while (true)
                {
                    SkipWs(s, ref i);
                    if (i >= s.Length) throw new FormatException("JSON Parse: unclosed object");
                    if (s[i] == '}') { i++; return obj; }
                    if (s[i] == ',') { i++; continue; }
                    string key = s[i] == '"' || s[i] == '\'' ? ReadString(s, ref i) : ReadWord(s, ref i);
                    SkipWs(s, ref i);
                    if (i >= s.Length || s[i] != ':') throw new FormatException("JSON Parse: ':' expected at " + i);
                    i++;
                    obj.Add(key, ReadValue(s, ref i));
                }
            }
            if (c == '[')
            {
                var arr = new JSONArray();
                i++;
                while (true)
                {
                    SkipWs(s, ref i);
                    if (i >= s.Length) throw new FormatException("JSON Parse: unclosed array");
                    if (s[i] == ']') { i++; return arr; }
                    if (s[i] == ',') { i++; continue; }
                    arr.Add(ReadValue(s, ref i));
                }
            }
            if (c == '"' || c == '\'') return new JSONString(ReadString(s, ref i));
            string w = ReadWord(s, ref i);
            if (w.Length == 0) throw new FormatException("JSON Parse: unexpected '" + c + "' at " + i);
            switch (w)
            {
                case "true": return new JSONBool(true);
                case "false": return new JSONBool(false);
                case "null": return new JSONNull();
            }
            if (double.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return new JSONNumber(d);
            return new JSONString(w);
        }

        private static string ReadWord(string s, ref int i)
        {
            int start = i;
            while (i < s.Length && s[i] != ',' && s[i] != ':' && s[i] != '}' && s[i] != ']' && s[i] != '{' && s[i] != '[' && !char.IsWhiteSpace(s[i])) i++;
            return s.Substring(start, i - start);
        }

        private static string ReadString(string s, ref int i)
        {
            char q = s[i++];
            var sb = new StringBuilder();
            while (i < s.Length && s[i] != q)
            {
                char c = s[i++];
                if (c != '\\' || i >= s.Length) { sb.Append(c); continue; }
                char e = s[i++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        i += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
            if (i >= s.Length) throw new FormatException("JSON Parse: unclosed string");
            i++;
            return sb.ToString();
        }
    }
}
