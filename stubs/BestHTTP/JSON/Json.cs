// Stand-in for BestHTTP's BestHTTP.JSON.Json: Decode to Dictionary<string, object> / List<object> / double / string / bool / null and Encode back, done with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace BestHTTP.JSON
{
    public static class Json
    {
        static readonly JsonDocumentOptions readOptions = new JsonDocumentOptions { AllowTrailingCommas = true, MaxDepth = 256 };
        static readonly JsonWriterOptions writeOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, SkipValidation = false };

        /// <summary>
        /// Objects become Dictionary&lt;string, object&gt; (a repeated key keeps its last value), arrays
        /// List&lt;object&gt;, every number a double, and true/false/null bool and null. Null text or text
        /// that is not JSON gives null.
        /// </summary>
        public static object Decode(string json)
        {
            if (json == null) return null;
            try
            {
                using (var document = JsonDocument.Parse(json, readOptions))
                    return ToObject(document.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var table = new Dictionary<string, object>();
                    foreach (var property in element.EnumerateObject())
                        table[property.Name] = ToObject(property.Value);
                    return table;
                case JsonValueKind.Array:
                    var array = new List<object>();
                    foreach (var item in element.EnumerateArray())
                        array.Add(ToObject(item));
                    return array;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    double number;
                    if (element.TryGetDouble(out number)) return number;
                    return double.Parse(element.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture);
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes strings (and chars), bools, null, numbers (as doubles; enums by their value), any
        /// IDictionary as an object (keys as text) and any IList as an array. A value of another kind,
        /// or a number that JSON cannot hold (NaN, infinity), gives null.
        /// </summary>
        public static string Encode(object json)
        {
            try
            {
                using (var buffer = new MemoryStream())
                {
                    using (var writer = new Utf8JsonWriter(buffer, writeOptions))
                        Write(writer, json);
                    return System.Text.Encoding.UTF8.GetString(buffer.ToArray());
                }
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is InvalidCastException || e is InvalidOperationException)
            {
                return null;
            }
        }

        static void Write(Utf8JsonWriter writer, object value)
        {
            if (value == null) { writer.WriteNullValue(); return; }
            var text = value as string;
            if (text != null) { writer.WriteStringValue(text); return; }
            if (value is char) { writer.WriteStringValue(value.ToString()); return; }
            if (value is bool) { writer.WriteBooleanValue((bool)value); return; }
            var dictionary = value as IDictionary;
            if (dictionary != null)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in dictionary)
                {
                    writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    Write(writer, entry.Value);
                }
                writer.WriteEndObject();
                return;
            }
            var list = value as IList;
            if (list != null)
            {
                writer.WriteStartArray();
                foreach (var item in list) Write(writer, item);
                writer.WriteEndArray();
                return;
            }
            if (value is Enum || value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal)
            {
                writer.WriteNumberValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                return;
            }
            throw new NotSupportedException("Json.Encode cannot write a " + value.GetType().FullName);
        }
    }
}
