// Stands in for JsonFx.NET 1.x (JsonFx.Json): JsonReader and JsonWriter hand on to System.Text.Json. Objects come
// back as Dictionary<string, object>; an array whose items are all objects as Dictionary<string, object>[], other
// arrays as object[]; whole numbers as int (long when larger), others as double.
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JsonFx.Json
{
    public class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            using var doc = JsonDocument.Parse(value);
            return (T)Read(doc.RootElement);
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var d = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) d[p.Name] = Read(p.Value);
                    return d;
                case JsonValueKind.Array:
                    var items = e.EnumerateArray().Select(Read).ToArray();
                    if (items.Any(i => i != null) && items.All(i => i == null || i is Dictionary<string, object>))
                        return items.Cast<Dictionary<string, object>>().ToArray();
                    return items;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    if (e.TryGetInt32(out int n)) return n;
                    if (e.TryGetInt64(out long l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }

    public class JsonWriter
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        // Public fields and properties of the objects are written, dictionaries as objects, lists as arrays.
        public static string Serialize(object value) => JsonSerializer.Serialize(value, options);
    }
}
