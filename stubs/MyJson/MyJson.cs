// Stand-in for the MyJson library (namespace MyJson): JSON nodes that really read and write JSON, on System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MyJson
{
    public interface IJsonNode
    {
        void ConvertToString(StringBuilder sb);
        void ConvertToStringWithFormat(StringBuilder sb, int spacesub);
        string AsString();
        double AsDouble();
        int AsInt();
        bool AsBool();
        bool IsNull();
    }

    public class MyJson
    {
        public static IJsonNode Parse(string json)
        {
            var opts = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (var doc = JsonDocument.Parse(json, opts)) return FromElement(doc.RootElement);
        }

        static IJsonNode FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var o = new JsonNode_Object();
                    foreach (var p in e.EnumerateObject()) o[p.Name] = FromElement(p.Value);
                    return o;
                case JsonValueKind.Array:
                    var a = new JsonNode_Array();
                    foreach (var i in e.EnumerateArray()) a.Add(FromElement(i));
                    return a;
                case JsonValueKind.Number: return new JsonNode_ValueNumber(e.GetDouble());
                case JsonValueKind.True: return new JsonNode_ValueNumber(true);
                case JsonValueKind.False: return new JsonNode_ValueNumber(false);
                case JsonValueKind.String: return new JsonNode_ValueString(e.GetString());
                default: return new JsonNode_ValueString(null);
            }
        }

        internal static void Write(IJsonNode node, StringBuilder sb, int indent)
        {
            var opts = new JsonWriterOptions
            {
                Indented = indent > 0, IndentSize = Math.Clamp(indent, 1, 127),
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, SkipValidation = true,
            };
            using (var ms = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(ms, opts)) Write(node, w);
                sb.Append(Encoding.UTF8.GetString(ms.ToArray()));
            }
        }

        static void Write(IJsonNode node, Utf8JsonWriter w)
        {
            switch (node)
            {
                case null: w.WriteNullValue(); break;
                case JsonNode_Object o:
                    w.WriteStartObject();
                    foreach (var kv in o) { w.WritePropertyName(kv.Key); Write(kv.Value, w); }
                    w.WriteEndObject();
                    break;
                case JsonNode_Array a:
                    w.WriteStartArray();
                    foreach (var i in a) Write(i, w);
                    w.WriteEndArray();
                    break;
                case JsonNode_ValueNumber n:
                    if (n.isBool) w.WriteBooleanValue(n.AsBool());
                    else if (double.IsFinite(n.AsDouble())) w.WriteNumberValue(n.AsDouble());
                    else w.WriteNullValue();
                    break;
                case JsonNode_ValueString s:
                    if (s.value == null) w.WriteNullValue(); else w.WriteStringValue(s.value);
                    break;
            }
        }

        internal static string Text(IJsonNode node, int indent) { var sb = new StringBuilder(); Write(node, sb, indent); return sb.ToString(); }
    }

    public class JsonNode_Object : Dictionary<string, IJsonNode>, IJsonNode
    {
        public void ConvertToString(StringBuilder sb) => MyJson.Write(this, sb, 0);
        public void ConvertToStringWithFormat(StringBuilder sb, int spacesub) => MyJson.Write(this, sb, spacesub);
        public string AsString() => ToString();
        public double AsDouble() => 0;
        public int AsInt() => 0;
        public bool AsBool() => false;
        public bool IsNull() => false;
        public override string ToString() => MyJson.Text(this, 0);
    }

    public class JsonNode_Array : List<IJsonNode>, IJsonNode
    {
        public void ConvertToString(StringBuilder sb) => MyJson.Write(this, sb, 0);
        public void ConvertToStringWithFormat(StringBuilder sb, int spacesub) => MyJson.Write(this, sb, spacesub);
        public string AsString() => ToString();
        public double AsDouble() => 0;
        public int AsInt() => 0;
        public bool AsBool() => false;
        public bool IsNull() => false;
        public override string ToString() => MyJson.Text(this, 0);
    }

    public class JsonNode_ValueNumber : IJsonNode
    {
        readonly double number;
        internal readonly bool isBool;
        public JsonNode_ValueNumber() { }
        public JsonNode_ValueNumber(double value) { number = value; }
        public JsonNode_ValueNumber(bool value) { number = value ? 1 : 0; isBool = true; }
        public void ConvertToString(StringBuilder sb) => MyJson.Write(this, sb, 0);
        public void ConvertToStringWithFormat(StringBuilder sb, int spacesub) => MyJson.Write(this, sb, spacesub);
        public string AsString() => ToString();
        public double AsDouble() => number;
        public int AsInt() => (int)number;
        public bool AsBool() => number != 0;
        public bool IsNull() => false;
        public override string ToString() => isBool ? (number != 0 ? "true" : "false") : number.ToString("R", CultureInfo.InvariantCulture);
    }

    public class JsonNode_ValueString : IJsonNode
    {
        internal readonly string value;
        public JsonNode_ValueString() { }
        public JsonNode_ValueString(string value) { this.value = value; }
        public void ConvertToString(StringBuilder sb) => MyJson.Write(this, sb, 0);
        public void ConvertToStringWithFormat(StringBuilder sb, int spacesub) => MyJson.Write(this, sb, spacesub);
        public string AsString() => value;
        public double AsDouble() => double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
        public int AsInt() => (int)AsDouble();
        public bool AsBool() => value == "true" || value == "True" || value == "1";
        public bool IsNull() => value == null;
        public override string ToString() => value;
    }
}
