using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The user's values, kept in PlayerPrefs so that they outlive a restart. A string method reads
/// without a value and stores with one; a number method reads with -1 and stores any other value.
/// </summary>
public static class vars
{
	private static string text(string key, string val, string def = "")
	{
		if(val != null)
		{
			PlayerPrefs.SetString(key, val);
		}

		return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : def;
	}

	private static int number(string key, int val, int def = 0)
	{
		if(val != -1)
		{
			PlayerPrefs.SetInt(key, val);
		}

		return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : def;
	}

	public static string apptoken     (string val = null) { return text("apptoken"     , val); }
	public static string username     (string val = null) { return text("username"     , val); }
	public static string userimage    (string val = null) { return text("userimage"    , val); }
	public static string basemodel    (string val = null) { return text("basemodel"    , val); }
	public static string bundleversion(string val = null) { return text("bundleversion", val); }
	public static string next_daily   (string val = null) { return text("next_daily"   , val); }
	public static string baseurl      (string val = null) { return text("baseurl"      , val, app.baseurl ); }
	public static string tcp_host     (string val = null) { return text("tcp_host"     , val, app.tcp_host); }

	public static int servertime    (int val = -1) { return number("servertime"    , val); }
	public static int tcp_port      (int val = -1) { return number("tcp_port"      , val, app.tcp_port); }
	public static int days          (int val = -1) { return number("days"          , val); }
	public static int spins         (int val = -1) { return number("spins"         , val); }
	public static int cash          (int val = -1) { return number("cash"          , val); }
	public static int gold          (int val = -1) { return number("gold"          , val); }
	public static int stars         (int val = -1) { return number("stars"         , val); }
	public static int battle_wins   (int val = -1) { return number("battle_wins"   , val); }
	public static int battle_loses  (int val = -1) { return number("battle_loses"  , val); }
	public static int campaign_level(int val = -1) { return number("campaign_level", val); }

	public static int match_join_wait_random         (int val = -1) { return number("match_join_wait_random"         , val, app.match_join_wait_random         ); }
	public static int match_join_wait_private        (int val = -1) { return number("match_join_wait_private"        , val, app.match_join_wait_private        ); }
	public static int match_join_wait_private_other  (int val = -1) { return number("match_join_wait_private_other"  , val, app.match_join_wait_private_other  ); }
	public static int match_join_wait_private_another(int val = -1) { return number("match_join_wait_private_another", val, app.match_join_wait_private_another); }

	public static int booster(string name, int val = -1)
	{
		return number("booster/" + name, val);
	}

	/// <summary>
	/// The token that URLs carry for this user.
	/// </summary>
	public static string usertoken()
	{
		return apptoken();
	}

	public static string message(string val = null, bool show = false)
	{
		string stored = text("message", val);

		if(show)
		{
			app.ui.message.SetMessage(true);
		}

		return stored;
	}

	/// <summary>
	/// Empties the queue and gives what it held.
	/// </summary>
	public static string queue_pull()
	{
		string queue = text("queue", null);

		PlayerPrefs.DeleteKey("queue");

		return queue;
	}

	/// <summary>
	/// Puts q back in front of whatever was queued since it was pulled.
	/// </summary>
	public static void queue_restore(string q)
	{
		text("queue", q + text("queue", null));
	}

	public static void ping()
	{
		Dictionary<string,string> post = new Dictionary<string, string>();

		post.Add("action", "ping");

		app.call(post);
	}

	/// <summary>
	/// Removes the user's values but keeps the apptoken, by which the server knows the user, and
	/// app.Awake's "resetNo" stamp.
	/// </summary>
	public static void clear()
	{
		string token    = apptoken();
		int    reset_no = PlayerPrefs.GetInt("resetNo");

		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("resetNo", reset_no);

		apptoken(token);
	}
}
