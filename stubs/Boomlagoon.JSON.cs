// Replacement for Boomlagoon.JSON, the small JSON library that the project uses, with only the
// members that it calls. Parsing hands on to System.Text.Json. ToString writes string values as
// they are held, unescaped: the callers escape each value themselves (helper.json_escape).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace Boomlagoon.JSON
{
	public enum JSONValueType
	{
		String,
		Number,
		Object,
		Array,
		Boolean,
		Null
	}

	public class JSONValue
	{
		public JSONValueType Type;
		public string        Str;
		public double        Number;
		public JSONObject    Obj;
		public JSONArray     Array;
		public bool          Boolean;

		public JSONValue(JSONValueType type)
		{
			Type = type;
		}

		public static implicit operator JSONValue(string value)     { return new JSONValue(JSONValueType.String ) { Str     = value }; }
		public static implicit operator JSONValue(double value)     { return new JSONValue(JSONValueType.Number ) { Number  = value }; }
		public static implicit operator JSONValue(bool value)       { return new JSONValue(JSONValueType.Boolean) { Boolean = value }; }
		public static implicit operator JSONValue(JSONObject value) { return new JSONValue(JSONValueType.Object ) { Obj     = value }; }
		public static implicit operator JSONValue(JSONArray value)  { return new JSONValue(JSONValueType.Array  ) { Array   = value }; }

		public override string ToString()
		{
			switch(Type)
			{
				case JSONValueType.String : return "\"" + Str + "\"";
				case JSONValueType.Number : return Number.ToString(CultureInfo.InvariantCulture);
				case JSONValueType.Object : return Obj.ToString();
				case JSONValueType.Array  : return Array.ToString();
				case JSONValueType.Boolean: return Boolean ? "true" : "false";
				default                   : return "null";
			}
		}

		internal static JSONValue from(JsonElement element)
		{
			switch(element.ValueKind)
			{
				case JsonValueKind.String: return element.GetString();
				case JsonValueKind.Number: return element.GetDouble();
				case JsonValueKind.True  : return true;
				case JsonValueKind.False : return false;

				case JsonValueKind.Object:
					JSONObject json = new JSONObject();

					foreach(JsonProperty property in element.EnumerateObject())
					{
						json.Add(property.Name, from(property.Value));
					}

					return json;

				case JsonValueKind.Array:
					JSONArray array = new JSONArray();

					foreach(JsonElement item in element.EnumerateArray())
					{
						array.Add(from(item));
					}

					return array;

				default: return new JSONValue(JSONValueType.Null);
			}
		}
	}

	public class JSONArray
	{
		private List<JSONValue> values = new List<JSONValue>();

		public int Length { get { return values.Count; } }

		public JSONValue this[int index] { get { return values[index]; } }

		public void Add(JSONValue value)
		{
			values.Add(value);
		}

		public override string ToString()
		{
			return "[" + string.Join(",", values) + "]";
		}
	}

	public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
	{
		private Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

		/// <summary>
		/// null for text that is not a JSON object.
		/// </summary>
		public static JSONObject Parse(string text)
		{
			try
			{
				using(JsonDocument document = JsonDocument.Parse(text))
				{
					return JSONValue.from(document.RootElement).Obj;
				}
			}
			catch(Exception)
			{
				return null;
			}
		}

		// A key added again replaces its value.
		public void Add(string key, JSONValue value)
		{
			values[key] = value;
		}

		public bool ContainsKey(string key)
		{
			return values.ContainsKey(key);
		}

		/// <summary>
		/// A value that is not a string gives its JSON text; a missing key gives "".
		/// </summary>
		public string GetString(string key)
		{
			JSONValue value;

			if(!values.TryGetValue(key, out value))
			{
				return "";
			}

			return value.Type == JSONValueType.String ? value.Str : value.ToString();
		}

		public double GetNumber(string key)
		{
			JSONValue value;
			return values.TryGetValue(key, out value) ? value.Number : 0;
		}

		public bool GetBoolean(string key)
		{
			JSONValue value;
			return values.TryGetValue(key, out value) && value.Boolean;
		}

		public JSONArray GetArray(string key)
		{
			JSONValue value;
			return values.TryGetValue(key, out value) ? value.Array : null;
		}

		public JSONObject GetObject(string key)
		{
			JSONValue value;
			return values.TryGetValue(key, out value) ? value.Obj : null;
		}

		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
		{
			return values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return values.GetEnumerator();
		}

		public override string ToString()
		{
			return "{" + string.Join(",", values.Select(entry => "\"" + entry.Key + "\":" + entry.Value)) + "}";
		}
	}
}
