using System;
using System.Text;
using Boomlagoon.JSON;

public static class helper
{
	/// <summary>
	/// Makes s safe inside a JSON string: backslash, quote and control characters. null gives "".
	/// </summary>
	public static string json_escape(string s)
	{
		if(s == null)
		{
			return "";
		}

		StringBuilder escaped = new StringBuilder();

		foreach(char c in s)
		{
			if(c == '\\' || c == '"')
			{
				escaped.Append('\\').Append(c);
			}
			else if(c < ' ')
			{
				escaped.Append("\\u").Append(((int) c).ToString("x4"));
			}
			else
			{
				escaped.Append(c);
			}
		}

		return escaped.ToString();
	}

	/// <summary>
	/// The protocol's packing of the "data" field and of the server's replies: Base64 of the UTF-8 text.
	/// </summary>
	public static string packdata(string s)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
	}

	public static string unpackdata(string s)
	{
		return Encoding.UTF8.GetString(Convert.FromBase64String(s));
	}

	public static string json_string(JSONObject json, string key)
	{
		return json.GetString(key);
	}

	public static string urlencode(string s, bool encode)
	{
		return encode ? Uri.EscapeDataString(s) : s;
	}
}
