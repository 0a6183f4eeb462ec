using System.Collections;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

/// <summary>
/// JSON to and from Hashtable/ArrayList. Decoding gives Hashtable for objects, ArrayList for
/// arrays, long for integers, double for other numbers, string, bool or null; text that does not
/// parse gives null.
/// </summary>
public static class MiniJSON
{
    public static object jsonDecode(string json)
    {
        return ToHashtableAndArrayList(ValdeFen.GameBoost.MiniJSON.Json.Deserialize(json));
    }

    /// <summary>
    /// Encodes dictionaries as objects, other collections as arrays, numbers, bools, strings and
    /// null.
    /// </summary>
    public static string jsonEncode(object json)
    {
        return JsonSerializer.Serialize(json, EncodeOptions);
    }

    private static readonly JsonSerializerOptions EncodeOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    private static object ToHashtableAndArrayList(object value)
    {
        Dictionary<string, object> dictionary = value as Dictionary<string, object>;
        if (dictionary != null)
        {
            Hashtable hashtable = new Hashtable();
            foreach (KeyValuePair<string, object> pair in dictionary)
            {
                hashtable[pair.Key] = ToHashtableAndArrayList(pair.Value);
            }
            return hashtable;
        }

        List<object> list = value as List<object>;
        if (list != null)
        {
            ArrayList arrayList = new ArrayList();
            for (int i = 0; i < list.Count; i++)
            {
                arrayList.Add(ToHashtableAndArrayList(list[i]));
            }
            return arrayList;
        }

        return value;
    }
}
