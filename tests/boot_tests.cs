using UnityEngine;
using UnityEngine.SceneManagement;
using Boomlagoon.JSON;
using Xunit;

public class boot_tests : game_test
{
	[Fact]
	public void boot_sends_initUser_applies_the_reply_and_loads_scene_main()
	{
		app.started = false;

		boot();

		JSONObject init = game_server.received("initUser")[0];

		Assert.Equal("216"    , init.GetString("version"));
		Assert.Equal("android", init.GetString("platform"));
		Assert.Equal("soldier", init.GetString("basemodel"));
		Assert.Equal("push-" + SystemInfo.deviceUniqueIdentifier, init.GetString("firebase_push"));

		Assert.NotEqual("", vars.apptoken());
		Assert.Equal("player", vars.username());
		Assert.Equal("player", app.ui.UserName.text);
		Assert.Equal("100"   , app.ui.UserCash.text);
		Assert.True(app.iap.ready);
		Assert.False(app.ui.loader.gameObject.activeSelf);
		Assert.True(app.started);
		Assert.True(main.Occlusion.enabled);
	}

	[Fact]
	public void low_graphics_memory_turns_occlusion_off()
	{
		// The size is set back in finally, so later tests see 1024 even if boot fails.
		SystemInfo.graphicsMemorySize = 256;

		try
		{
			boot();
		}
		finally
		{
			SystemInfo.graphicsMemorySize = 1024;
		}

		Assert.False(main.Occlusion.enabled);
	}

	[Fact]
	public void failed_initUser_shows_the_error_and_closing_it_inits_again()
	{
		boot();

		SceneManager.LoadScene("boot");
		// Stopping the server before app_reload makes the new initUser fail to connect.
		game_server.stop();
		main.app_reload();

		wait(() => app.ui.minierror.gameObject.activeSelf);

		Assert.Equal("boot", SceneManager.GetActiveScene().name);
		Assert.Equal("CONNECTION ERROR", app.ui.minierror.ErrorText.text);

		// A new server listens on a new port, so baseurl must point to it before Close starts the
		// retry.
		game_server = new server(player.replies());
		app.baseurl = game_server.url;

		app.ui.minierror.Close();

		wait(() => SceneManager.GetActiveScene().name == "scene_main");
	}
}
