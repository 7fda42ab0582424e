// Stand-in for Facebook.MiniJSON: Json.Serialize/Deserialize handed on to System.Text.Json, with MiniJSON's data shapes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		// Dictionary<string,object>, List<object>, long (ulong past long's range), double, string, bool, null;
		// null for null or malformed text.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try {
				using (JsonDocument doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement);
			} catch (JsonException) {
				return null;
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				Dictionary<string, object> d = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = ToObject(p.Value);
				return d;
			case JsonValueKind.Array:
				List<object> l = new List<object>();
				foreach (JsonElement i in e.EnumerateArray()) l.Add(ToObject(i));
				return l;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			case JsonValueKind.Number:
				long n; ulong u;
				if (e.TryGetInt64(out n)) return n;
				if (e.TryGetUInt64(out u)) return u;
				return e.GetDouble();
			default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			MemoryStream ms = new MemoryStream();
			// Utf8JsonWriter throws for NaN or infinite floats and doubles, where MiniJSON writes
			// them out as bare text.
			using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) Write(w, obj);
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		/// <summary>
		/// Enums are written as their numbers, while MiniJSON writes an enum's name as a string.
		/// </summary>
		static void Write(Utf8JsonWriter w, object o)
		{
			if (o == null) w.WriteNullValue();
			else if (o is string) w.WriteStringValue((string)o);
			else if (o is bool) w.WriteBooleanValue((bool)o);
			else if (o is Enum) w.WriteNumberValue(Convert.ToInt64(o));
			else if (o is ulong) w.WriteNumberValue((ulong)o);
			else if (o is float) w.WriteNumberValue((float)o);
			else if (o is double) w.WriteNumberValue((double)o);
			else if (o is decimal) w.WriteNumberValue((decimal)o);
			else if (o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint || o is long) w.WriteNumberValue(Convert.ToInt64(o));
			else if (o is IDictionary) {
				w.WriteStartObject();
				foreach (DictionaryEntry en in (IDictionary)o) { w.WritePropertyName(en.Key.ToString()); Write(w, en.Value); }
				w.WriteEndObject();
			}
			else if (o is IEnumerable) {
				w.WriteStartArray();
				foreach (object i in (IEnumerable)o) Write(w, i);
				w.WriteEndArray();
			}
			else w.WriteStringValue(o.ToString());
		}
	}
}
