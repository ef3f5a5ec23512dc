// Stands in for SimpleJSON (old Bunny83 API) as a thin layer over Newtonsoft's JToken; the scripts only read.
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

    // A node wraps a JToken; a node without one is a missing key (old JSONLazyCreator): it compares equal to null.
    public class JSONNode : IEnumerable<JSONNode>
    {
        internal JToken token;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static JSONNode Wrap(JToken t) => t is JArray ? new JSONArray { token = t } : new JSONNode { token = t };

        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return new JSONNode();
            try
            {
                using var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None };
                // A bare number or string at the top level gives a value node here; old SimpleJSON
                // returns null for input without an object or array.
                return Wrap(JToken.ReadFrom(reader));
            }
            catch (JsonReaderException e)
            {
                if (aJSON.IndexOfAny(new[] { '{', '[' }) < 0) return new JSONNode();
                throw new Exception("JSON Parse: " + e.Message, e);
            }
        }

        public JSONNode this[string aKey]
        {
            get
            {
                var v = (token as JObject)?.Property(aKey)?.Value;
                return v == null ? new JSONNode() : Wrap(v);
            }
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                if (token is JArray a && aIndex >= 0 && aIndex < a.Count) return Wrap(a[aIndex]);
                if (token is JObject o && aIndex >= 0 && aIndex < o.Count) return Wrap(((JProperty)o.Children().ElementAt(aIndex)).Value);
                return new JSONNode();
            }
        }

        public int Count => token switch { JArray a => a.Count, JObject o => o.Count, _ => 0 };

        public string Value => token switch
        {
            JValue { Type: JTokenType.Null } => "null",
            JValue { Type: JTokenType.Boolean } v => (bool)v.Value ? "true" : "false",
            JValue { Value: double d } => d.ToString("R", Inv),
            JValue v => Convert.ToString(v.Value, Inv),
            _ => "",
        };

        public int AsInt
        {
            get
            {
                string s = Value;
                if (int.TryParse(s, NumberStyles.Integer, Inv, out int i)) return i;
                // "3.7" gives 3 here, while SimpleJSON tries only int.TryParse and so gives 0.
                if (double.TryParse(s, NumberStyles.Float, Inv, out double d) && d >= int.MinValue && d <= int.MaxValue) return (int)d;
                return 0;
            }
        }

        public float AsFloat => double.TryParse(Value, NumberStyles.Float, Inv, out double d) ? (float)d : 0f;

        public bool AsBool
        {
            get
            {
                string s = Value;
                if (bool.TryParse(s, out bool b)) return b;
                // Non-zero numbers count as true and other text as false; SimpleJSON makes any
                // non-empty value that is not a boolean true, "0" included.
                return double.TryParse(s, NumberStyles.Float, Inv, out double d) && d != 0;
            }
        }

        public JSONArray AsArray => this as JSONArray;

        public IEnumerable<string> Keys => token is JObject o ? o.Properties().Select(p => p.Name).ToList() : Enumerable.Empty<string>();
        public IEnumerator<JSONNode> GetEnumerator() => (token switch
        {
            JArray a => a.Select(Wrap).ToList(),
            JObject o => o.Properties().Select(p => Wrap(p.Value)).ToList(),
            _ => new List<JSONNode>(),
        }).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString()
        {
            if (token == null) return "";
            if (token.Type == JTokenType.String) return JsonConvert.ToString((string)token);
            return token.ToString(Formatting.None);
        }

        public static implicit operator string(JSONNode d) => d == null ? null : d.Value;

        private bool IsNullish => token == null || token.Type == JTokenType.Null;
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            // A JSON null value also counts as null here, while old SimpleJSON's operator matches
            // null only for a missing key.
            bool aNull = a is null || a.IsNullish;
            bool bNull = b is null || (b is JSONNode bn && bn.IsNullish);
            if (aNull || bNull) return aNull && bNull;
            return b is JSONNode n && ReferenceEquals(a.token, n.token);
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => token == null ? 0 : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(token);
    }

    public class JSONArray : JSONNode { }
}
