using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Boomlagoon.JSON;

/// <summary>
/// Sends each entry to the server at once in a request of its own, not through app.call, which
/// logs every call itself. Nothing waits for the answer.
/// </summary>
public class game_remote_log : MonoBehaviour
{
	public void add(string name, Dictionary<string,string> data)
	{
		JSONObject entry = new JSONObject();

		foreach(KeyValuePair<string, string> pair in data)
		{
			entry.Add(pair.Key, helper.json_escape(pair.Value));
		}

		JSONObject request = new JSONObject();
		request.Add("action"  , "log");
		request.Add("apptoken", helper.json_escape(vars.apptoken()));
		request.Add("name"    , helper.json_escape(name));
		request.Add("time"    , Time.realtimeSinceStartup);
		request.Add("data"    , entry);

		WWWForm form = new WWWForm();
		form.AddField("data", helper.packdata(request.ToString()));

		UnityWebRequest.Post(vars.baseurl(), form).SendWebRequest();
	}
}
