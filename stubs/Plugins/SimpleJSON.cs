// Stands in for SimpleJSON (old Bunny83 API) as a thin layer over Newtonsoft's JToken.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => JSONNode.Parse(aJSON);
    }

    // A node wraps a JToken; a node without one is a missing key (old JSONLazyCreator): it compares
    // equal to null and becomes real in its parent when a value is set on it.
    public class JSONNode : IEnumerable<JSONNode>
    {
        internal JToken token;
        private JSONNode lazyParent;
        private string lazyKey;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static JSONNode Wrap(JToken t) => t switch
        {
            JArray => new JSONArray { token = t },
            JObject => new JSONObject { token = t },
            _ => new JSONData { token = t },
        };
        private static JSONNode Missing(JSONNode parent, string key) => new JSONNode { lazyParent = parent, lazyKey = key };

        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return Missing(null, null);
            try
            {
                using var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None };
                var t = JToken.ReadFrom(reader);
                while (reader.Read()) if (reader.TokenType != JsonToken.Comment) throw new JsonReaderException("Additional text after the JSON value.");
                return Wrap(t);
            }
            catch (JsonReaderException e)
            {
                if (aJSON.IndexOfAny(new[] { '{', '[' }) < 0) return Missing(null, null);
                throw new Exception("JSON Parse: " + e.Message, e);
            }
        }

        private bool IsNullish => token == null || token.Type == JTokenType.Null;

        public virtual JSONNode this[string aKey]
        {
            get
            {
                var v = (token as JObject)?.Property(aKey)?.Value;
                return v == null ? Missing(this, aKey) : Wrap(v);
            }
            set
            {
                var o = Container<JObject>();
                o[aKey] = Token(value);
            }
        }

        public virtual JSONNode this[int aIndex]
        {
            get
            {
                if (token is JArray a) return aIndex >= 0 && aIndex < a.Count ? Wrap(a[aIndex]) : Missing(this, null);
                if (token is JObject o && aIndex >= 0 && aIndex < o.Count) return Wrap(((JProperty)o.Children().ElementAt(aIndex)).Value);
                return Missing(this, null);
            }
            set
            {
                if (token is JObject o && aIndex >= 0 && aIndex < o.Count) { ((JProperty)o.Children().ElementAt(aIndex)).Value = Token(value); return; }
                var a = Container<JArray>();
                if (aIndex >= 0 && aIndex < a.Count) a[aIndex] = Token(value); else a.Add(Token(value));
            }
        }

        public int Count => token switch { JArray a => a.Count, JObject o => o.Count, _ => 0 };

        public virtual string Value
        {
            get
            {
                if (token == null) return "";
                if (token is JValue v)
                    return v.Type switch
                    {
                        JTokenType.Null => "null",
                        JTokenType.Boolean => (bool)v.Value ? "true" : "false",
                        JTokenType.Float when v.Value is double d => d.ToString("R", Inv),
                        _ => Convert.ToString(v.Value, Inv),
                    };
                return "";
            }
            set => SetLeaf(new JValue(value));
        }

        public int AsInt
        {
            get
            {
                string s = Value;
                if (int.TryParse(s, NumberStyles.Integer, Inv, out int i)) return i;
                if (double.TryParse(s, NumberStyles.Float, Inv, out double d) && d >= int.MinValue && d <= int.MaxValue) return (int)d;
                return 0;
            }
            set => SetLeaf(new JValue(value));
        }

        public long AsLong
        {
            get
            {
                string s = Value;
                if (long.TryParse(s, NumberStyles.Integer, Inv, out long l)) return l;
                if (double.TryParse(s, NumberStyles.Float, Inv, out double d) && d >= long.MinValue && d <= long.MaxValue) return (long)d;
                return 0;
            }
            set => SetLeaf(new JValue(value));
        }

        public double AsDouble
        {
            get => double.TryParse(Value, NumberStyles.Float, Inv, out double d) ? d : 0.0;
            set => SetLeaf(new JValue(value));
        }

        public float AsFloat
        {
            get => (float)AsDouble;
            set => SetLeaf(new JValue(value));
        }

        public bool AsBool
        {
            get
            {
                string s = Value;
                if (bool.TryParse(s, out bool b)) return b;
                return double.TryParse(s, NumberStyles.Float, Inv, out double d) && d != 0;
            }
            set => SetLeaf(new JValue(value));
        }

        public JSONArray AsArray => this as JSONArray;
        public JSONClass AsObject => this as JSONClass;

        public IEnumerable<string> Keys => token is JObject o ? o.Properties().Select(p => p.Name).ToList() : Enumerable.Empty<string>();
        public IEnumerable<JSONNode> Childs => token switch
        {
            JArray a => a.Select(Wrap).ToList(),
            JObject o => o.Properties().Select(p => Wrap(p.Value)).ToList(),
            _ => Enumerable.Empty<JSONNode>(),
        };
        public IEnumerable<JSONNode> Children => Childs;
        public IEnumerator<JSONNode> GetEnumerator() => Childs.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public virtual void Add(string aKey, JSONNode aItem)
        {
            if (token is JArray || (aKey == null && token is not JObject)) Container<JArray>().Add(Token(aItem));
            else Container<JObject>()[aKey ?? Guid.NewGuid().ToString()] = Token(aItem);
        }
        public virtual void Add(JSONNode aItem) => Add(null, aItem);

        public virtual JSONNode Remove(string aKey)
        {
            var p = (token as JObject)?.Property(aKey);
            if (p == null) return null;
            p.Remove();
            return Wrap(p.Value);
        }
        public virtual JSONNode Remove(int aIndex)
        {
            var t = token switch
            {
                JArray a when aIndex >= 0 && aIndex < a.Count => a[aIndex],
                JObject o when aIndex >= 0 && aIndex < o.Count => ((JProperty)o.Children().ElementAt(aIndex)).Value,
                _ => null,
            };
            if (t == null) return null;
            if (t.Parent is JProperty jp) jp.Remove(); else t.Remove();
            return Wrap(t);
        }

        public override string ToString()
        {
            if (token == null) return "";
            if (token.Type == JTokenType.String) return JsonConvert.ToString((string)token);
            return token.ToString(Formatting.None);
        }
        public virtual string ToString(string aPrefix) => ToString();

        public static implicit operator string(JSONNode d) => d == null ? null : d.Value;
        public static implicit operator JSONNode(string s) => s == null ? null : new JSONData { token = new JValue(s) };
        public static implicit operator KeyValuePair<string, JSONNode>(JSONNode n) => new KeyValuePair<string, JSONNode>((n?.token?.Parent as JProperty)?.Name, n);

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = a is null || a.IsNullish;
            bool bNull = b is null || (b is JSONNode bn && bn.IsNullish);
            if (aNull || bNull) return aNull && bNull;
            return b is JSONNode n && ReferenceEquals(a.token, n.token);
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => token == null ? 0 : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(token);

        private static JToken Token(JSONNode n) => n?.token ?? JValue.CreateNull();

        // Makes this node a container of type T (creating it in a missing parent slot if needed).
        private T Container<T>() where T : JContainer, new()
        {
            if (token is T c) return c;
            if (token != null) throw new InvalidOperationException("JSON node is not a " + typeof(T).Name);
            var made = new T();
            Attach(made);
            return made;
        }

        private void SetLeaf(JValue v)
        {
            if (token is JValue old) { old.Value = v.Value; return; }
            if (token == null) Attach(v);
            else { if (token.Parent != null) token.Replace(v); token = v; }
        }

        private void Attach(JToken t)
        {
            if (lazyParent is not null)
            {
                if (lazyKey == null) lazyParent.Container<JArray>().Add(t);
                else lazyParent.Container<JObject>()[lazyKey] = t;
                lazyParent = null;
            }
            token = t;
        }
    }

    public class JSONData : JSONNode
    {
        public JSONData() { }
        public JSONData(string aData) { token = new JValue(aData); }
        public JSONData(int aData) { token = new JValue(aData); }
        public JSONData(float aData) { token = new JValue(aData); }
        public JSONData(double aData) { token = new JValue(aData); }
        public JSONData(bool aData) { token = new JValue(aData); }
    }

    public class JSONArray : JSONNode
    {
        public JSONArray() { token = new JArray(); }
    }

    public class JSONClass : JSONNode
    {
        public JSONClass() { token = new JObject(); }
    }

    public class JSONObject : JSONClass { }
}
