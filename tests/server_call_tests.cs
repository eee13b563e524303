using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Boomlagoon.JSON;
using Firebase.Messaging;
using Xunit;

public class server_call_tests : game_test
{
	[Fact]
	public void call_applies_the_reply_and_the_next_call_waits_for_it()
	{
		// The "first" reply changes every value checked below. Its permissions hold an empty entry
		// that the client drops, leaving only "shop".
		boot("""{"first": {"apptoken": "t2", "username": "bob", "usercash": 5, "userstars": 7, "userboosters": {"shield": 4}, "permissions": ["shop", ""], "admin": 1}}""");

		string token = vars.apptoken();
		string first = null;

		// "queued" is put in the queue, which the first call sends and which is empty once the
		// call succeeds.
		vars.queue_restore("queued");

		app.call(new Dictionary<string, string>() { { "action", "first" } }, (string str, Hashtable extra) => { first = str; });
		// "second" is not held back for the first reply by the test, yet it carries t2, so the
		// client sent it only after applying that reply.
		call("second");

		JSONObject sent = game_server.received("first")[0];

		Assert.Equal(token , sent.GetString("apptoken"));
		Assert.Equal("1"   , sent.GetString("bundle"));
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, sent.GetString("device_id"));
		Assert.Equal("queued", sent.GetString("queue"));
		Assert.Equal("t2"  , game_server.received("second")[0].GetString("apptoken"));

		Assert.Equal(5     , JSONObject.Parse(first).GetNumber("usercash"));
		Assert.Equal("bob" , vars.username());
		Assert.Equal(5     , vars.cash());
		Assert.Equal(7     , vars.stars());
		Assert.Equal(4     , vars.booster("shield"));
		Assert.Equal(new List<string>() { "shop" }, app.permissions);
		Assert.True(app.admin);
		Assert.Equal("", vars.queue_pull());
	}

	[Fact]
	public void connection_error_reaches_the_callback_and_the_queue_is_kept()
	{
		boot();

		// With the server stopped the call cannot connect, which must not lose the queued data.
		game_server.stop();
		vars.queue_restore("queued");

		JSONObject reply = call("ping");

		Assert.True(reply.GetBoolean("error"));
		Assert.True(reply.GetBoolean("ConnectionError"));
		Assert.Equal("queued", vars.queue_pull());
	}

	[Fact]
	public void app_reset_and_a_new_apptoken_with_app_reload_init_the_user_again()
	{
		boot("""{"reset": {"app_reset": true}, "relogin": {"apptoken": "new-token", "app_reload": true}}""");

		string token = vars.apptoken();

		// An empty initUser reply is added, so a new init leaves the username empty.
		game_server.replies.Add("initUser", new JSONObject());

		call("reset");
		wait(() => game_server.received("initUser").Length == 2);

		Assert.Equal("", vars.username());
		// app_reset inits the user again but keeps the apptoken.
		Assert.Equal(token, vars.apptoken());

		// A username is set so that clearing it by the relogin's init can be seen.
		vars.username("old user");

		call("relogin");
		wait(() => game_server.received("initUser").Length == 3);

		Assert.Equal("", vars.username());
		// The third initUser carries the token given by the relogin reply.
		Assert.Equal("new-token", game_server.received("initUser")[2].GetString("apptoken"));
	}

	[Fact]
	public void app_sync_request_info_and_blocked()
	{
		boot("""{"sync": {"app_sync": true}, "info": {"request_info": true}}""");

		call("sync");
		wait(() => game_server.received("updateHero").Length == 1);

		// The hero is sent as a JSON string, which is parsed again to read its base model.
		Assert.Equal("soldier", JSONObject.Parse(game_server.received("updateHero")[0].GetString("hero")).GetString("basemodel"));

		call("info");
		wait(() => game_server.received("ping").Any(ping => ping.GetString("info").Contains("\"SystemInfo/deviceUniqueIdentifier\"")));

		// initUser now answers blocked, so the reload reaches AppInitCallback but never leaves the
		// boot scene.
		game_server.replies.Add("initUser", JSONObject.Parse("""{"blocked": true}"""));
		SceneManager.LoadScene("boot");

		main.app_reload();
		wait(() => app.ui.loader.TraceText.text == "AppInitCallback");

		Assert.Equal("boot", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void hourly_auto_ping_and_push_message_send_a_ping()
	{
		boot();

		// An hour on the clock brings the automatic ping.
		engine_loop.advance(3600f);
		wait(() => game_server.received("ping").Length == 1);

		FirebaseMessaging.deliver();
		wait(() => game_server.received("ping").Length >= 2);
	}

	[Fact]
	public void open_url_fills_in_the_users_values_url_encoded()
	{
		boot();

		vars.username("a b&c");

		// Each --name-- placeholder is replaced and URL-encoded, so "a b&c" becomes "a%20b%26c"
		// and --usertoken-- becomes the apptoken.
		string printed = output(() => app.AppOpenURL("https://shop.example/?u=--username--&cash=--cash--&p=--platform--&v=--version--&t=--usertoken--"));

		Assert.Contains("OpenURL https://shop.example/?u=a%20b%26c&cash=100&p=android&v=216&t=" + vars.apptoken(), printed);
	}
}
