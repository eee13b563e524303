/*
 * A level's objects, built from JSON and split into two sides, plus its meta and battle data.
 * Callers set the meta and battle fields and run load_level_from_json as a coroutine. LevelReady
 * later gives each side an owner number, marks the level ready and hides the loader, and owner()
 * answers per object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

public class game_level : MonoBehaviour
{
	public game_camera cam;

	public string id;
	public string type;
	public int    number;
	public string bundle;

	public string battle_token;
	public string battle_friend_type;
	public string battle_friend_val;
	public string battle_username;
	public string battle_userimage;

	public bool ready        = false;
	public int  owner_side_A = 0;
	public int  owner_side_B = 0;

	private List<GameObject> side_A = new List<GameObject>();
	private List<GameObject> side_B = new List<GameObject>();

	public void set_meta(string id, string type, int number, string bundle)
	{
		this.id     = id;
		this.type   = type;
		this.number = number;
		this.bundle = bundle;
	}

	/// <summary>
	/// One GameObject under the level for each entry of "objects": its name, side "A" or "B", x and y.
	/// </summary>
	public IEnumerator load_level_from_json(JSONObject level)
	{
		// A level without "objects" gives null here, and the loop then throws.
		JSONArray objects = level.GetArray("objects");

		for(int i = 0; i < objects.Length; i++)
		{
			JSONObject entry = objects[i].Obj;

			GameObject level_object         = new GameObject(entry.GetString("name"));
			level_object.transform.parent   = transform;
			level_object.transform.position = new Vector3((float) entry.GetNumber("x"), (float) entry.GetNumber("y"), 0f);

			(entry.GetString("side") == "A" ? side_A : side_B).Add(level_object);
		}

		// All objects are made within one frame; the yield only ends the coroutine a frame later.
		yield return null;
	}

	public void SetMultiplayer(string token, string friend_type, string friend_val)
	{
		battle_token       = token;
		battle_friend_type = friend_type;
		battle_friend_val  = friend_val;
	}

	public void SetBattleAI(string username, string userimage)
	{
		battle_username  = username;
		battle_userimage = userimage;
	}

	public void LevelReady(float delay, int owner_side_A, int owner_side_B)
	{
		StartCoroutine(LevelReadyAsync(delay, owner_side_A, owner_side_B));
	}

	/// <summary>
	/// After delay seconds side A's objects are owned by owner_side_A and side B's by owner_side_B.
	/// </summary>
	private IEnumerator LevelReadyAsync(float delay, int owner_side_A, int owner_side_B)
	{
		yield return new WaitForSeconds(delay);

		this.owner_side_A = owner_side_A;
		this.owner_side_B = owner_side_B;
		ready             = true;

		app.ui.loader.HideFast();
	}

	public int owner(GameObject level_object)
	{
		// An object on neither side gives 0, and before LevelReady both owners are 0 as well; e.g.
		// after LevelReady(0, 1, 2) a side B object gives 2.
		return side_A.Contains(level_object) ? owner_side_A : side_B.Contains(level_object) ? owner_side_B : 0;
	}

	public void unload_level()
	{
		// Destroys the level's GameObject and with it the objects made from JSON, which are its
		// children.
		Destroy(gameObject);
	}
}
