using System;
using System.Collections.Generic;

/// <summary>
/// Two lists rather than a dictionary: JsonUtility writes lists, and a key may come twice.
/// </summary>
[Serializable]
public class game_data
{
	public List<string> keys   = new List<string>();
	public List<string> values = new List<string>();

	public void add(string key, string value)
	{
		keys  .Add(key);
		values.Add(value);
	}
}
