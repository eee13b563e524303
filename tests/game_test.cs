using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Boomlagoon.JSON;
using Xunit;

// app keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the boot scene of player/ against a new server stand-in, with a fresh persistentDataPath.
/// app's statics outlive an app object: after the first boot in the process, a new app inits
/// only through app_reload.
/// </summary>
public class game_test : IDisposable
{
	private static bool booted = false;

	protected server game_server;
	protected app    main;

	/// <summary>
	/// extra_replies are added to the stand-in's replies.json.
	/// </summary>
	protected void boot(string extra_replies = "{}")
	{
		JSONObject replies = player.replies();

		foreach(KeyValuePair<string, JSONValue> entry in JSONObject.Parse(extra_replies))
		{
			replies.Add(entry.Key, entry.Value);
		}

		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		game_server                    = new server(replies);
		app.baseurl                    = game_server.url;

		SceneManager.LoadScene("boot");

		main = player.boot_scene();

		engine_loop.frame();

		if(booted)
		{
			main.app_reload();
		}

		booted = true;

		wait(() => SceneManager.GetActiveScene().name == "scene_main");
	}

	protected static void wait(Func<bool> condition)
	{
		Assert.True(engine_loop.run_until(condition, 10f));
	}

	/// <summary>
	/// Calls the server with the action and waits for the callback's reply.
	/// </summary>
	protected static JSONObject call(string action)
	{
		string reply = null;

		app.call(new Dictionary<string, string>() { { "action", action } }, (string str, Hashtable extra) => { reply = str; });

		wait(() => reply != null);

		return JSONObject.Parse(reply);
	}

	protected static string output(Action action)
	{
		TextWriter   console = Console.Out;
		StringWriter printed = new StringWriter();

		Console.SetOut(TextWriter.Synchronized(printed));

		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}

		return printed.ToString();
	}

	public void Dispose()
	{
		if(main)
		{
			UnityEngine.Object.Destroy(main.gameObject);
		}

		game_server.stop();
	}
}
