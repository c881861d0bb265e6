// Stand-in for MiniJSON: objects become Hashtable, arrays ArrayList, numbers double; malformed
// text gives null. The parsing and writing are handed on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

public static class MiniJSON
{
    public static object jsonDecode(string json)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
        }
        catch (JsonException) { return null; }
    }

    static object Convert(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Convert(p.Value);
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item));
                return list;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number: return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }

    public static string jsonEncode(object json) { return JsonSerializer.Serialize(Plain(json)); }

    static object Plain(object value)
    {
        IDictionary map = value as IDictionary;
        if (map != null)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            foreach (DictionaryEntry entry in map) d[entry.Key.ToString()] = Plain(entry.Value);
            return d;
        }
        if (value is IList)
        {
            List<object> l = new List<object>();
            foreach (object item in (IList)value) l.Add(Plain(item));
            return l;
        }
        return value;
    }
}
