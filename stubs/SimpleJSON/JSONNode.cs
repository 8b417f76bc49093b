// Stand-in for the outside library SimpleJSON: JSON node tree (JSONNode, JSONClass, JSONArray, JSONData), parse and compact output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public abstract class JSONNode : IEnumerable
    {
        public virtual JSONNode this[string key]
        {
            get { return null; }
            set { }
        }

        public virtual JSONNode this[int index]
        {
            get { return null; }
            set { }
        }

        public virtual string Value
        {
            get { return ""; }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual void Add(string key, JSONNode item)
        {
        }

        public void Add(JSONNode item)
        {
            Add("", item);
        }

        public virtual JSONNode Remove(string key)
        {
            return null;
        }

        public virtual JSONNode Remove(int index)
        {
            return null;
        }

        public virtual JSONNode Remove(JSONNode node)
        {
            return node;
        }

        public virtual int AsInt
        {
            get
            {
                string text = Value;
                int i;
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                {
                    return i;
                }
                double d;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)
                    && d >= int.MinValue && d <= int.MaxValue)
                {
                    return (int)d;
                }
                return 0;
            }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual double AsDouble
        {
            get
            {
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
            }
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }

        public virtual float AsFloat
        {
            get
            {
                float f;
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0.0f;
            }
        }

        public virtual byte AsByte
        {
            get { return unchecked((byte)AsInt); }
        }

        public virtual JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public virtual JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        public virtual IEnumerator GetEnumerator()
        {
            yield break;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal abstract void WriteTo(StringBuilder sb);

        public static implicit operator JSONNode(string s)
        {
            return s == null ? JSONData.Null() : new JSONData(s);
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        // A missing key reads as a placeholder that compares equal to null, like the library.
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            // Once a write has put the placeholder's node into its parent, the placeholder stops
            // comparing equal to null in this stub, whereas SimpleJSON's JSONLazyCreator still
            // compares equal to null.
            bool aNull = a is null || (a is JSONLazyCreator la && la.Pending);
            bool bNull = b is null || (b is JSONLazyCreator lb && lb.Pending);
            return aNull && bNull;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static JSONNode Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            JsonDocumentOptions options = new JsonDocumentOptions
            {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip,
                MaxDepth = 512
            };
            // Parsing here uses System.Text.Json, so malformed text makes JsonDocument.Parse throw
            // a JsonException. SimpleJSON uses its own hand-written parser instead, and that
            // parser also takes some text that strict JSON rejects, such as unquoted values.
            using (JsonDocument doc = JsonDocument.Parse(json, options))
            {
                return FromElement(doc.RootElement);
            }
        }

        private static JSONNode FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        obj.Add(p.Name, FromElement(p.Value));
                    }
                    return obj;
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        arr.Add(FromElement(item));
                    }
                    return arr;
                case JsonValueKind.String:
                    return new JSONData(e.GetString());
                case JsonValueKind.Number:
                    return new JSONData(e.GetRawText(), JSONData.Kind.Raw);
                case JsonValueKind.True:
                    return new JSONData("true", JSONData.Kind.Raw);
                case JsonValueKind.False:
                    return new JSONData("false", JSONData.Kind.Raw);
                default:
                    return JSONData.Null();
            }
        }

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
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            return JSONNode.Parse(json);
        }
    }

    public class JSONClass : JSONNode
    {
        private readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                if (items.TryGetValue(key, out node))
                {
                    return node;
                }
                return new JSONLazyCreator(this, key);
            }
            set { items[key] = value ?? JSONData.Null(); }
        }

        public override JSONNode this[int index]
        {
            get
            {
                if (index < 0 || index >= items.Count)
                {
                    return null;
                }
                return items.ElementAt(index).Value;
            }
            set
            {
                if (index >= 0 && index < items.Count)
                {
                    items[items.ElementAt(index).Key] = value ?? JSONData.Null();
                }
            }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override void Add(string key, JSONNode item)
        {
            if (string.IsNullOrEmpty(key))
            {
                key = Guid.NewGuid().ToString();
            }
            items[key] = item ?? JSONData.Null();
        }

        public override JSONNode Remove(string key)
        {
            JSONNode node;
            if (!items.TryGetValue(key, out node))
            {
                return null;
            }
            items.Remove(key);
            return node;
        }

        public override JSONNode Remove(int index)
        {
            if (index < 0 || index >= items.Count)
            {
                return null;
            }
            KeyValuePair<string, JSONNode> pair = items.ElementAt(index);
            items.Remove(pair.Key);
            return pair.Value;
        }

        public override JSONNode Remove(JSONNode node)
        {
            foreach (KeyValuePair<string, JSONNode> pair in items)
            {
                if (ReferenceEquals(pair.Value, node))
                {
                    items.Remove(pair.Key);
                    return node;
                }
            }
            return null;
        }

        public override IEnumerator GetEnumerator()
        {
            foreach (KeyValuePair<string, JSONNode> pair in items)
            {
                yield return pair;
            }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> pair in items)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                WriteString(sb, pair.Key);
                sb.Append(':');
                pair.Value.WriteTo(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get
            {
                if (index < 0 || index >= items.Count)
                {
                    return new JSONLazyCreator(this);
                }
                return items[index];
            }
            set
            {
                if (index < 0 || index >= items.Count)
                {
                    Add(value);
                }
                else
                {
                    items[index] = value ?? JSONData.Null();
                }
            }
        }

        public override JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this); }
            set { Add(value); }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override void Add(string key, JSONNode item)
        {
            items.Add(item ?? JSONData.Null());
        }

        public override JSONNode Remove(int index)
        {
            if (index < 0 || index >= items.Count)
            {
                return null;
            }
            JSONNode node = items[index];
            items.RemoveAt(index);
            return node;
        }

        public override JSONNode Remove(JSONNode node)
        {
            int index = items.FindIndex(n => ReferenceEquals(n, node));
            return index < 0 ? null : Remove(index);
        }

        public override IEnumerator GetEnumerator()
        {
            foreach (JSONNode node in items)
            {
                yield return node;
            }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                items[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }

    // A leaf value. Text set by the game is written back as a JSON string; numbers, true/false
    // and null read from JSON keep their raw text and are written back unquoted.
    public class JSONData : JSONNode
    {
        internal enum Kind
        {
            String,
            Raw,
            Null
        }

        private string data;
        private Kind kind;

        public JSONData(string value)
        {
            data = value ?? "";
            kind = Kind.String;
        }

        internal JSONData(string value, Kind kind)
        {
            data = value;
            this.kind = kind;
        }

        internal static JSONData Null()
        {
            return new JSONData("null", Kind.Null);
        }

        public override string Value
        {
            get { return data; }
            set
            {
                data = value ?? "";
                kind = Kind.String;
            }
        }

        /// <summary>
        /// SimpleJSON's JSONData writes every leaf as a quoted string, so numbers, true, false and
        /// null come back out as strings there. This stub keeps them unquoted.
        /// </summary>
        internal override void WriteTo(StringBuilder sb)
        {
            if (kind == Kind.String)
            {
                WriteString(sb, data);
            }
            else
            {
                sb.Append(data);
            }
        }
    }

    // What reading a missing key (or an array slot past the end) returns: reads as empty,
    // compares equal to null, and on the first write puts a real node in its parent.
    internal class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode parent;
        private readonly string key;
        private JSONNode created;

        public JSONLazyCreator(JSONNode parent, string key = null)
        {
            this.parent = parent;
            this.key = key;
        }

        private T Create<T>(T node) where T : JSONNode
        {
            if (created != null)
            {
                return created as T;
            }
            created = node;
            if (key == null)
            {
                parent.Add(node);
            }
            else
            {
                parent[key] = node;
            }
            return node;
        }

        public bool Pending
        {
            get { return created == null; }
        }

        public override JSONNode this[string key]
        {
            get { return created != null ? created[key] : new JSONLazyCreator(this, key); }
            set
            {
                JSONNode target = created ?? Create(new JSONClass());
                target[key] = value;
            }
        }

        public override JSONNode this[int index]
        {
            get { return created != null ? created[index] : new JSONLazyCreator(this); }
            set
            {
                JSONNode target = created ?? Create(new JSONArray());
                target[index] = value;
            }
        }

        public override string Value
        {
            get { return created != null ? created.Value : ""; }
            set
            {
                if (created is JSONData)
                {
                    created.Value = value;
                }
                else if (created == null)
                {
                    Create(new JSONData(value));
                }
            }
        }

        public override int Count
        {
            get { return created != null ? created.Count : 0; }
        }

        public override void Add(string key, JSONNode item)
        {
            JSONNode target = created ?? (key == "" ? (JSONNode)Create(new JSONArray()) : Create(new JSONClass()));
            target.Add(key, item);
        }

        public override JSONNode Remove(string key)
        {
            return created != null ? created.Remove(key) : null;
        }

        public override JSONArray AsArray
        {
            get { return created != null ? created.AsArray : Create(new JSONArray()); }
        }

        public override JSONClass AsObject
        {
            get { return created != null ? created.AsObject : Create(new JSONClass()); }
        }

        public override IEnumerator GetEnumerator()
        {
            return created != null ? created.GetEnumerator() : base.GetEnumerator();
        }

        internal override void WriteTo(StringBuilder sb)
        {
            if (created != null)
            {
                created.WriteTo(sb);
            }
        }
    }
}
