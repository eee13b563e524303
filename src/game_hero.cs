/*
 * Holds the server's hero JSON and the player's base model: update_client keeps what the server
 * sends, GetBaseModel falls back to default_basemodel while none is stored, and update_server
 * posts the held hero back through app.call.
 */
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

public class game_hero : MonoBehaviour
{
	public string default_basemodel = "";

	private JSONObject userhero = new JSONObject();

	public string GetBaseModel()
	{
		string basemodel = vars.basemodel();

		return string.IsNullOrEmpty(basemodel) ? default_basemodel : basemodel;
	}

	/// <summary>
	/// Keeps the server's hero and stores its basemodel where it has one.
	/// </summary>
	public void update_client(JSONObject userhero)
	{
		this.userhero = userhero;

		if(userhero.ContainsKey("basemodel"))
		{
			vars.basemodel(userhero.GetString("basemodel"));
		}
	}

	public void update_server()
	{
		Dictionary<string,string> post = new Dictionary<string, string>();

		post.Add("action", "updateHero");
		post.Add("hero"  , userhero.ToString());

		app.call(post);
	}
}
