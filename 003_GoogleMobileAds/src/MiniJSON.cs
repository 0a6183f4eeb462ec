using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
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
    /// null; any other value is encoded as its string.
    /// </summary>
    public static string jsonEncode(object json)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                WriteValue(writer, json);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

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

    private static void WriteValue(Utf8JsonWriter writer, object value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
        }
        else if (value is string || value is char)
        {
            writer.WriteStringValue(value.ToString());
        }
        else if (value is bool)
        {
            writer.WriteBooleanValue((bool)value);
        }
        else if (value is IDictionary)
        {
            writer.WriteStartObject();
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                WriteValue(writer, entry.Value);
            }
            writer.WriteEndObject();
        }
        else if (value is IEnumerable)
        {
            writer.WriteStartArray();
            foreach (object item in (IEnumerable)value)
            {
                WriteValue(writer, item);
            }
            writer.WriteEndArray();
        }
        else if (value is float || value is double || value is decimal)
        {
            writer.WriteNumberValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }
        else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
        {
            writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }
        else if (value is ulong)
        {
            writer.WriteNumberValue((ulong)value);
        }
        else
        {
            writer.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
