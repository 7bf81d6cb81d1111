// Stand-in for SimpleJSON (Bunny83): a small working JSON tree that parses and writes text through System.Text.Json.
using System;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            return new JSONNode(JsonNode.Parse(aJSON));
        }
    }

    // A node of the tree; a missing key or a JSON null reads as a node equal to null.
    public class JSONNode
    {
        static readonly JsonSerializerOptions writeOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly JsonNode node;

        internal JSONNode(JsonNode node) { this.node = node; }

        public JSONNode this[string aKey]
        {
            get => new JSONNode(node is JsonObject o && o.TryGetPropertyValue(aKey, out JsonNode v) ? v : null);
            // Only an existing object takes the value. Setting into a node read from a missing key
            // changes nothing, whereas SimpleJSON's lazy creator would add the new object to its
            // parent.
            set { if (node is JsonObject o) o[aKey] = value?.node?.DeepClone(); }
        }

        public string Value => node is JsonValue v && v.TryGetValue(out string s) ? s : node?.ToJsonString(writeOptions);

        public double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;

        public override string ToString() => node == null ? "null" : node.ToJsonString(writeOptions);

        public static implicit operator string(JSONNode d) => d?.node == null ? null : d.Value;
        public static implicit operator int(JSONNode d) => d == null ? 0 : (int)d.AsDouble;
        public static implicit operator JSONNode(string s) => new JSONNode(s == null ? null : JsonValue.Create(s));
        public static implicit operator JSONNode(int n) => new JSONNode(JsonValue.Create(n));
        public static implicit operator JSONNode(float n) => new JSONNode(JsonValue.Create(double.Parse(n.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)));

        static bool Same(JSONNode a, object b)
        {
            JsonNode x = a?.node;
            if (b is JSONNode other) return x == null ? other.node == null : other.node != null && JsonNode.DeepEquals(x, other.node);
            if (x == null || b == null) return x == null && b == null;
            if (b is string s) return x.GetValueKind() == JsonValueKind.String && a.Value == s;
            return b is IConvertible c && x.GetValueKind() == JsonValueKind.Number && a.AsDouble == c.ToDouble(CultureInfo.InvariantCulture);
        }

        public static bool operator ==(JSONNode a, object b) => Same(a, b);
        public static bool operator !=(JSONNode a, object b) => !Same(a, b);
        public static bool operator ==(JSONNode a, string b) => Same(a, b);
        public static bool operator !=(JSONNode a, string b) => !Same(a, b);

        public override bool Equals(object obj) => Same(this, obj);
        public override int GetHashCode() => node?.ToJsonString().GetHashCode() ?? 0;
    }
}
