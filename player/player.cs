using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Boomlagoon.JSON;

/// <summary>
/// The engine's part of starting the game: the boot scene's objects, the game server stand-in and
/// the frame loop. Unity is not rebuilt.
/// </summary>
public static class player
{
	public static void Main()
	{
		server game_server = new server(replies());

		// The game's own host can't be reached here: the app talks to the stand-in on this machine.
		app.baseurl = game_server.url;

		boot_scene();

		engine_loop.run_until(() => false, float.MaxValue);
	}

	public static JSONObject replies()
	{
		return JSONObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "stubs", "server", "replies.json")));
	}

	/// <summary>
	/// Builds the boot scene's objects inactive and activates them once their fields are set, so that
	/// Awake runs after they are, as in Unity.
	/// </summary>
	public static app boot_scene()
	{
		GameObject root = new GameObject("app");
		root.SetActive(false);

		root.AddComponent<game_cache     >();
		game_ui ui     = root.AddComponent<game_ui>();
		root.AddComponent<game_iap       >();
		root.AddComponent<game_bundle    >();
		game_hero hero = root.AddComponent<game_hero>();
		root.AddComponent<game_facebook  >();
		root.AddComponent<game_remote_log>();
		app main       = root.AddComponent<app>();

		hero.default_basemodel = "soldier";

		ui.GameCanvas             = child<Transform>(root, "GameCanvas").gameObject;
		ui.LobbyContainer         = child<Transform>(root, "LobbyContainer").gameObject;
		ui.loader                 = child<game_loader>(root, "loader");
		ui.loader.TraceText       = child<Text>(ui.loader.gameObject, "TraceText");
		ui.message                = child<game_message>(root, "message");
		ui.message.MessageText    = child<Text>(ui.message.gameObject, "MessageText");
		ui.minierror              = child<game_minierror>(root, "minierror");
		ui.minierror.ErrorText    = child<Text>(ui.minierror.gameObject, "ErrorText");
		ui.minierror.gameObject.SetActive(false);
		ui.UserName               = child<Text>(root, "UserName");
		ui.UserCash               = child<Text>(root, "UserCash");
		ui.UserGold               = child<Text>(root, "UserGold");
		ui.UserStars              = child<Text>(root, "UserStars");

		main.audioRef             = child<game_audio_manager>(root, "audio");
		main.screenshootRef       = child<game_screenshoot>(root, "screenshot");
		main.AdminLogObject       = child<Transform>(root, "AdminLog").gameObject;
		main.AdminLogText         = child<Text>(main.AdminLogObject, "AdminLogText");
		main.Occlusion            = child<AmplifyOcclusionEffect>(root, "Occlusion");
		main.GameCamera           = child<game_camera>(root, "GameCamera");
		main.GameCamera.CameraPlayer = child<Camera>(main.GameCamera.gameObject, "CameraPlayer");

		main.prefab_level         = new GameObject("prefab_level");
		main.prefab_level.SetActive(false);
		main.prefab_level.AddComponent<game_level>();
		main.prefab_level.transform.parent = root.transform;

		child<EventSystem>(root, "EventSystem");

		root.SetActive(true);

		return main;
	}

	private static T child<T>(GameObject parent, string name) where T : Component
	{
		GameObject child_object       = new GameObject(name);
		child_object.transform.parent = parent.transform;

		return child_object.GetComponent<T>() ?? child_object.AddComponent<T>();
	}
}
