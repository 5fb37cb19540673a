// Stand-in for the JSON helper the game used: objects as Hashtable, arrays as ArrayList, numbers
// as double, read and written by the framework's System.Text.Json.
using System;
using System.Collections;
using System.Text.Json;

public class JSON
{
	// null when the text is not JSON
	public static object JsonDecode(string json)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json)) return Decode(doc.RootElement);
		}
		catch (JsonException) { return null; }
	}

	static object Decode(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Decode(p.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(Decode(item));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}

	public static string JsonEncode(object json) { return JsonSerializer.Serialize(Plain(json)); }

	// Hashtable and ArrayList as the serializer's dictionaries and lists
	static object Plain(object v)
	{
		if (v is IDictionary)
		{
			var d = new System.Collections.Generic.SortedDictionary<string, object>(StringComparer.Ordinal);
			foreach (DictionaryEntry entry in (IDictionary)v) d[entry.Key.ToString()] = Plain(entry.Value);
			return d;
		}
		if (v is IList && !(v is Array && ((Array)v).Rank > 1))
		{
			var l = new System.Collections.Generic.List<object>();
			foreach (object item in (IList)v) l.Add(Plain(item));
			return l;
		}
		return v;
	}
}
