// Stand-in for SimpleJSON's JSONNode and JSONArray, parsed by System.Text.Json. A missing key gives an
// empty node (Value "", AsInt 0, AsBool false, AsArray null). The static JSON.Parse is project code.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        internal readonly JsonElement element;

        internal JSONNode(JsonElement element) { this.element = element; }

        public static JSONNode Parse(string aJSON)
        {
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (var doc = JsonDocument.Parse(aJSON, options))
                return Wrap(doc.RootElement.Clone());
        }

        internal static JSONNode Wrap(JsonElement e)
        {
            return e.ValueKind == JsonValueKind.Array ? new JSONArray(e) : new JSONNode(e);
        }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonElement child;
                return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out child)
                    ? Wrap(child) : new JSONNode(default(JsonElement));
            }
        }

        // A string's text; a number or true/false as written; "" for anything else.
        public string Value
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.String: return element.GetString();
                    case JsonValueKind.Number:
                    case JsonValueKind.True:
                    case JsonValueKind.False: return element.GetRawText();
                    default: return "";
                }
            }
        }

        double AsDouble
        {
            get
            {
                double v;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
        }

        public int AsInt { get { return (int)AsDouble; } }

        // true/false, or a number other than 0.
        public bool AsBool
        {
            get
            {
                bool v;
                // A string that is neither true/false nor a number gives false here, where
                // SimpleJSON gives true for any such non-empty string.
                return bool.TryParse(Value, out v) ? v : AsDouble != 0;
            }
        }

        public JSONArray AsArray { get { return this as JSONArray; } }
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonElement element) : base(element) { }

        /// <summary>
        /// An index out of range throws here, where SimpleJSON's array gives back a node instead of
        /// an exception.
        /// </summary>
        public JSONNode this[int aIndex] { get { return Wrap(element[aIndex]); } }

        public int Count { get { return element.GetArrayLength(); } }

        public IEnumerable<JSONNode> Children { get { return element.EnumerateArray().Select(Wrap); } }
    }
}
